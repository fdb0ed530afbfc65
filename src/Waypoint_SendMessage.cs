/*
 * Links waypoints into a four-way grid and searches that grid for characters that stop on a
 * waypoint. Each waypoint raycasts along the world axes to fill its North, East, South and West
 * slots. The searches read only these slots, so they find nothing until addAllWPs or the Inspector
 * has filled them. The recursive searches pass a direction code so the link just used is not
 * walked back, and a visited set so loops end. OnTriggerStay is the entry from physics: a
 * character that reaches a waypoint's centre is sent three messages, at most once per cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Waypoint_SendMessage : MonoBehaviour
{
    /// <summary>
    /// Layers the waypoint rays can hit in addAllWPs, findWayToDistance and the
    /// isInBetweenWaypoints checks. A neighbour is only linked if its collider is on one of these
    /// layers and is the first thing the ray meets.
    /// </summary>
    public LayerMask myLayerMask;
    /// <summary>
    /// Layers used only by findWayNoCharacterOnPath for its per-link raycasts, kept apart from
    /// myLayerMask so those rays can see characters.
    /// </summary>
    public LayerMask characterLayermask;
    /// <summary>
    /// Cooldown in seconds before OnTriggerStay may fire again; 0 lets the first qualifying contact
    /// fire at once.
    /// </summary>
    public float triggerInterval = 0;
    /// <summary>
    /// The direction numbers are the codes passed as previousDirection: a call that arrived by
    /// going North (0) skips South, East (1) skips West, South (2) skips North, and West (3) skips
    /// East.
    /// </summary>
    public Transform WpNorth = null; //direction 0
    public Transform WpEast = null; //direction 1
    public Transform WpSouth = null; //direction 2
    public Transform WpWest = null; //direction 3


    // Use this for initialization
    public virtual void Start()
    {

    }

    /// <summary>
    /// Counts the cooldown down once per physics step; inside FixedUpdate, Time.deltaTime is the
    /// fixed timestep. The value keeps falling below zero while idle, which is harmless because
    /// OnTriggerStay only tests &lt;= 0.
    /// </summary>
    public virtual void FixedUpdate()
    {
        triggerInterval -= Time.deltaTime;
    }

    public virtual void OnTriggerStay(Collider other)
    {
        // Fires only for colliders whose object has a component named LookRotation_TowardsTarget,
        // looked up by string. Other trigger contacts, and any contact during the cooldown, are
        // ignored.
        if (triggerInterval <= 0 && other.gameObject.GetComponent("LookRotation_TowardsTarget") != null)
        {
            // The character has to be within 0.1 units of the waypoint's centre, not merely inside
            // its trigger. It then gets one decision per waypoint rather than one on every frame
            // it overlaps the edge.
            if (Vector3.Distance(other.transform.position, gameObject.transform.position) < 0.1f)
            {
                // SendMessage runs the handlers on the character one after another in this order:
                // its waypoint list is rebuilt first, then its strategy runs, then its next target
                // is set. Each message uses the default option that reports an error when no
                // receiver exists.
                other.gameObject.SendMessage("addAllAccessibleWPs");
                other.gameObject.SendMessage("doStrategy");
                other.gameObject.SendMessage("setTargetToNextWpTowardsFinalTarget");

                // Restarting the one-second cooldown stops the same stop from firing again on the
                // next physics steps while the character is still inside 0.1 units.
                triggerInterval = 1;
            }

        }

    }

    /// <summary>
    /// Fills the four neighbour slots by casting from this waypoint along the fixed world axes, not
    /// along the waypoint's own rotation. A direction whose ray misses, or whose first hit is not
    /// tagged WayPoint, keeps whatever that slot held before.
    /// </summary>
    public virtual void addAllWPs(int WPCount)
    {


        addWPinDirection(gameObject.transform, Vector3.forward);
        addWPinDirection(gameObject.transform, Vector3.right);
        addWPinDirection(gameObject.transform, Vector3.back);
        addWPinDirection(gameObject.transform, Vector3.left);
    }

    public virtual void addWPinDirection(Transform currWP, Vector3 direction)
    {
        // hit is only read after Raycast returns true, so its default value never matters.
        RaycastHit hit = new RaycastHit();
        Transform wp = null;

        // The ray has unlimited length, so the nearest WayPoint-tagged collider on myLayerMask in
        // a straight line becomes the neighbour, however far away it is. Any other collider hit
        // first, such as a wall, blocks the link.
        if (Physics.Raycast(currWP.transform.position, direction,  out hit, float.PositiveInfinity, myLayerMask)
                        && hit.collider.gameObject.tag == "WayPoint")
        {
            wp = hit.collider.gameObject.transform;

            // Unity's Vector3 == is an approximate comparison, so the four axis constants match
            // exactly one slot each. A direction that is none of the four leaves every slot
            // unchanged even when a waypoint is hit.
            if(direction == Vector3.forward)
                WpNorth = wp;
            if (direction == Vector3.right)
                WpEast = wp;
            if (direction == Vector3.back)
                WpSouth = wp;
            if (direction == Vector3.left)
                WpWest = wp;
        }
    }

    /// <summary>
    /// Depth-first search along the waypoint links. previousDirection is the side the call came
    /// from, so it is never walked straight back (0 blocks South, 1 blocks West, 2 blocks North, 3
    /// blocks East). visited holds the waypoints this search has walked, so a loop of links is left
    /// at the first waypoint it brings back. Any non-null result only signals success; it is not
    /// the next step.
    /// </summary>
    public virtual Transform findWayTo(Transform initialTarget, Transform target, int previousDirection, HashSet<Transform> visited = null)
    {
        // A top-level call with no visited set gets a new one, and every recursive call below
        // shares that set.
        if (visited == null) visited = new HashSet<Transform>();
        // Add returns false when this waypoint is already in the set, so a second arrival by
        // another route ends that branch.
        if (!visited.Add(transform)) return null;
        // The goal test is reference equality with initialTarget; the goal must be the waypoint's
        // own Transform, not a point near it.
        if (transform == initialTarget)
        {
            return transform;
        }
        else
        {
            // Neighbours are tried in North, East, South, West order and the first success ends
            // the search. The route found is the first one in that order, not necessarily the
            // shortest.
            Transform storedValue = null;
            //check North
            if (previousDirection != 2 && WpNorth != null)
                storedValue = (WpNorth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(initialTarget, WpNorth, 0, visited);
            // On success each level returns its own Transform, so the value that reaches
            // findWayToFirst is the neighbour it called.
            if (storedValue != null)
            {
                return transform;
            }
            else
            {
                //check East
                if (previousDirection != 3 && WpEast != null)
                    storedValue = (WpEast.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(initialTarget, WpEast, 1, visited);
                if (storedValue != null)
                {
                    return transform;
                }
                else
                {
                    //check South
                    if (previousDirection != 0 && WpSouth != null)
                        storedValue = (WpSouth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(initialTarget, WpSouth, 2, visited);
                    if (storedValue != null)
                    {
                        return transform;
                    }
                    else
                    {
                        //check West
                        if (previousDirection != 1 && WpWest != null)
                            storedValue = (WpWest.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(initialTarget, WpWest, 3, visited);
                        if (storedValue != null)
                        {
                            return transform;
                        }
                        else
                        {
                            // Reached only when all four directions were skipped or failed; both
                            // branches give null.
                            if(storedValue == null)
                                return null;
                            else
                                return null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the neighbour to step to first on a route to target, target itself when already
    /// there, or null when no route is found. Example: this waypoint's WpNorth is B and B's WpEast
    /// is target. North calls B.findWayTo; B tries North and fails, then East calls
    /// target.findWayTo, which matches and returns target. B then returns B, so the answer is B.
    /// </summary>
    public virtual Transform findWayToFirst(Transform target)
    {
        // Seeding visited with this waypoint stops any branch from routing back through the
        // starting point.
        HashSet<Transform> visited = new HashSet<Transform> { transform };
        // Here target is compared by reference with this waypoint's own Transform.
        if (transform == target)
        {
            return target;
        }
        else
        {
            // The top level blocks no direction, since there is no incoming link to undo.
            Transform storedValue = null;
            //check North
            if (WpNorth != null)
                storedValue = (WpNorth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(target, WpNorth, 0, visited);
            if (storedValue != null)
            {
                // storedValue is the neighbour's Transform, as returned by that neighbour's
                // findWayTo.
                return storedValue;
            }
            else
            {
                //check East
                if (WpEast != null)
                    storedValue = (WpEast.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(target, WpEast, 1, visited);
                if (storedValue != null)
                {
                    return storedValue;
                }
                else
                {
                    //check South
                    if (WpSouth != null)
                        storedValue = (WpSouth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(target, WpSouth, 2, visited);
                    if (storedValue != null)
                    {
                        return storedValue;
                    }
                    else
                    {
                        //check West
                        if (WpWest != null)
                            storedValue = (WpWest.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayTo(target, WpWest, 3, visited);

                        // Both arms of this expression give storedValue, which is null when West
                        // was absent or failed.
                        return (storedValue != null) ? storedValue : null;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Returns a route length to target starting from this waypoint. 0 stands both for standing on
    /// target and for no route, so callers cannot tell those two apart.
    /// </summary>
    public virtual float findWayToFirstDistance(Transform target)
    {
        // distance also carries each failed result into the next direction's call; failures return
        // 0, so the next call gets 0 again.
        float distance = 0;
        if (transform == target)
        {
            return 0;
        }
        else
        {
            //check North
            if (WpNorth != null)
                distance = findWayToDistance(target, WpNorth, 0, distance);
            // Any positive result, including the 0.001 marker for a target inside a waypoint's
            // bounds, counts as a route.
            if (distance > 0)
            {
                return distance;
            }
            else
            {
                //check East
                if (WpEast != null)
                    distance = findWayToDistance(target, WpEast, 1, distance);
                if (distance > 0)
                {
                    return distance;
                }
                else
                {
                    //check South
                    if (WpSouth != null)
                        distance = findWayToDistance(target, WpSouth, 2, distance);
                    if (distance > 0)
                    {
                        return distance;
                    }
                    else
                    {
                        //check West
                        if (WpWest != null)
                            distance = findWayToDistance(target, WpWest, 3, distance);

                        // Both outcomes of this expression give the West result.
                        return (distance > 0) ? distance : 0;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Recursive distance search. Returns the summed length of the waypoint links walked plus the
    /// last straight leg to the target; any value &lt;= 0 means no route was found along this
    /// branch. A waypoint already in visited gives 0, so a loop of links ends there.
    /// </summary>
    public virtual float findWayToDistance(Transform initialTarget, Transform target, int previousDirection, float distance, HashSet<Transform> visited = null)
    {
        // Called with no set, as findWayToFirstDistance does, this starts a fresh set; recursive
        // calls share it.
        if (visited == null) visited = new HashSet<Transform>();
        // Returning 0 marks the branch as failed, so a waypoint reached a second time adds no
        // length.
        if (!visited.Add(transform)) return 0;
        // isInsideWaypointBounds maps the target's position to a waypoint; when that waypoint is
        // this one, the tiny positive value lets callers' distance > 0 tests see success. The
        // small value barely changes the summed link lengths.
        if (LookRotation_TowardsTarget.isInsideWaypointBounds(initialTarget.position) == transform)
        {
            return 0.001f; //incredibly small distance
        }
        else
        {

            //check if target is in this direction first
            RaycastHit hit = new RaycastHit();
            // The target is moved to layer 13 for the length of the four ray tests, so a ray can
            // tell from the hit's layer that it reached the target. The ray can only detect it if
            // layer 13 is included in myLayerMask.
            int layer = 0;
            layer = initialTarget.gameObject.layer;
            // Every branch below puts the saved layer back before returning or recursing, so the
            // target leaves this method on its own layer.
            initialTarget.gameObject.layer = 13;
            // The target must be the first collider on the ray, so a waypoint or wall in between
            // hides it. A link back along previousDirection is not tested.
            if (previousDirection != 2 && Physics.Raycast(transform.position, Vector3.forward, out hit, float.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13)
            {
                initialTarget.gameObject.layer = layer;
                // The last leg is the straight-line distance from this waypoint to the target, not
                // the length along the ray.
                return (Vector3.Distance(transform.position, initialTarget.position));
            }
            //check if target is in this direction first
            else if (previousDirection != 3 && Physics.Raycast(transform.position, Vector3.right, out hit, float.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13)
            {
                initialTarget.gameObject.layer = layer;
                return (Vector3.Distance(transform.position, initialTarget.position));
            }
            //check if target is in this direction first
            else if (previousDirection != 0 && Physics.Raycast(transform.position, Vector3.back, out hit, float.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13)
            {

                initialTarget.gameObject.layer = layer;
                return (Vector3.Distance(transform.position, initialTarget.position));
            }
            //check if target is in this direction first
            else if (previousDirection != 1 && Physics.Raycast(transform.position, Vector3.left, out hit, float.PositiveInfinity, myLayerMask) && hit.collider.gameObject.layer == 13)
            {
                initialTarget.gameObject.layer = layer;

                return (Vector3.Distance(transform.position, initialTarget.position));
            }
            else
            {
                // With no direct sighting, the layer is restored before recursing so deeper calls
                // save and restore the real layer, not 13.
                initialTarget.gameObject.layer = layer;
                //check North
                if (previousDirection != 2 && WpNorth != null)
                    distance = (WpNorth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayToDistance(initialTarget, WpNorth, 0, distance, visited);
                // A skipped or failed branch leaves distance at 0 or below, which passes on to
                // East. This relies on callers passing 0 or less as distance.
                if (distance <= 0 || WpNorth == null)
                {
                    //check East
                    if (previousDirection != 3 && WpEast != null)
                        distance = (WpEast.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayToDistance(initialTarget, WpEast, 1, distance, visited);
                    if (distance <= 0 || WpEast == null)
                    {
                        //check South
                        if (previousDirection != 0 && WpSouth != null)
                            distance = (WpSouth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayToDistance(initialTarget, WpSouth, 2, distance, visited);
                        if (distance <= 0 || WpSouth == null)
                        {
                            //check West
                            if (previousDirection != 1 && WpWest != null)
                                distance = (WpWest.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayToDistance(initialTarget, WpWest, 3, distance, visited);

                            // Reaching this line means North, East and South all failed. The
                            // result is 0 unless West succeeded, in which case the West link
                            // length is added.
                            return (distance <= 0 || WpWest == null) ? ((distance > 0) ? 0 : 0) : (distance + Vector3.Distance(transform.position, WpWest.position));
                        }
                        else
                        {
                            return (distance + Vector3.Distance(transform.position, WpSouth.position));
                        }
                    }
                    else
                    {
                        return (distance + Vector3.Distance(transform.position, WpEast.position));
                    }
                }
                else
                {
                    // A success adds the link length at each level. Example: the North neighbour
                    // is 5 units away and from there the target is seen 3 units to the East. That
                    // call returns 3, and this level returns 3 + 5 = 8.
                    return (distance + Vector3.Distance(transform.position, WpNorth.position));
                }
            }
        }
    }


    //find way to target, look for objects not on that path
    public virtual bool findWayToFirstObjNotOnPath(Transform target, Transform obj)
    {
        // found codes: 0 means nothing decided on this branch, 1 means the target was reached
        // before obj, and 2 means obj was met first.
        int found = 0;
        // Seeding visited with this waypoint keeps the recursive steps from routing back through
        // the start.
        HashSet<Transform> visited = new HashSet<Transform> { transform };
        
        // An obj inside this waypoint's bounds counts as lying on every path, so the answer is
        // false even when the target is here too.
        if(LookRotation_TowardsTarget.isInsideWaypointBounds(obj.transform.position) == transform)
        {
            return false;
        }
        else if (LookRotation_TowardsTarget.isInsideWaypointBounds(target.transform.position) == transform)
        {
            // The target is in this waypoint's bounds and obj is not, so the path is clear.
            return true;
        }
        else if(obj == target)
        {
            // Only reached when neither lies in this waypoint's bounds. An obj that is the target
            // itself, or that shares the target's waypoint, is treated as on the path.
            return false;
        }
        else if(LookRotation_TowardsTarget.isInsideWaypointBounds(obj.transform.position) != null
            && LookRotation_TowardsTarget.isInsideWaypointBounds(target.transform.position) != null
            && LookRotation_TowardsTarget.isInsideWaypointBounds(obj.position) == LookRotation_TowardsTarget.isInsideWaypointBounds(target.position))
        {
            return false;
        }
        else 
        {
            // For each link the isInBetweenWaypoints results decide first, and the link is only
            // followed if neither the target nor obj is reported on it. The same block repeats for
            // East, South and West.
            if (WpNorth != null)
            {
                if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpNorth, myLayerMask)
                    && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpNorth, myLayerMask))
                {
                    // When both lie on this link, the one nearer this waypoint wins. A tie goes to
                    // obj, giving 2. Example: target 4 units away and obj 6 units away gives 1.
                    if (Vector3.Distance(transform.position, target.position) < Vector3.Distance(transform.position, obj.position))
                    {
                        found = 1;
                    }
                    else
                    {
                        found = 2;
                    }
                }
                else
                {
                    // When only one is reported the single checks run in order, and obj's check
                    // runs last. If both were somehow reported here, obj would win.
                    if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpNorth, myLayerMask))
                    {
                        found = 1;
                    }
                    if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpNorth, myLayerMask))
                    {
                        found = 2;
                    }
                }

                // Recursion is only needed when this link settled nothing; the neighbour gets the
                // shared visited set and this direction's code.
                if (found == 0)
                    found = (WpNorth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(target, 0, found, obj, visited);
            }
            // Any result but 1 is cleared so the next direction starts undecided. A 2 found one
            // way does not block a clear route another way.
            if (found != 1)
            {
                found = 0;
                if (WpEast != null)
                {
                    if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpEast, myLayerMask)
                    && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpEast, myLayerMask))
                    {
                        if (Vector3.Distance(transform.position, target.position) < Vector3.Distance(transform.position, obj.position))
                        {
                            found = 1;
                        }
                        else
                        {
                            found = 2;
                        }
                    }
                    else
                    {
                        if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpEast, myLayerMask))
                        {
                            found = 1;
                        }
                        if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpEast, myLayerMask))
                        {
                            found = 2;
                        }
                    }

                    if (found == 0)
                        found = (WpEast.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(target, 1, found, obj, visited);
                }
                if (found != 1)
                {
                    found = 0;
                    if (WpSouth != null)
                    {
                        if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpSouth, myLayerMask)
                        && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpSouth, myLayerMask))
                        {
                            if (Vector3.Distance(transform.position, target.position) < Vector3.Distance(transform.position, obj.position))
                            {
                                found = 1;
                            }
                            else
                            {
                                found = 2;
                            }
                        }
                        else
                        {
                            if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpSouth, myLayerMask))
                            {
                                found = 1;
                            }
                            if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpSouth, myLayerMask))
                            {
                                found = 2;
                            }
                        }

                        if (found == 0)
                            found = (WpSouth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(target, 2, found, obj, visited);
                    }
                    if (found != 1)
                    {
                        found = 0;
                        if (WpWest != null)
                        {
                            if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpWest, myLayerMask)
                                && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpWest, myLayerMask))
                            {
                                if (Vector3.Distance(transform.position, target.position) < Vector3.Distance(transform.position, obj.position))
                                {
                                    found = 1;
                                }
                                else
                                {
                                    found = 2;
                                }
                            }
                            else
                            {
                                if (LookRotation_TowardsTarget.isInBetweenWaypoints(target, transform, WpWest, myLayerMask))
                                {
                                    found = 1;
                                }
                                if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpWest, myLayerMask))
                                {
                                    found = 2;
                                }
                            }

                            if (found == 0)
                                found = (WpWest.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(target, 3, found, obj, visited);
                        }

                        // Only a 1 from the West branch gives true; 0 or 2 give false.
                        return (found == 1) ? true : (found == 2) ? false : false;
                    }
                    else
                        return true;
                }
                else
                    return true;
            }
            else
                return true;
        }
    }


    /// <summary>
    /// Recursive step for findWayToFirstObjNotOnPath that returns a found code (0, 1 or 2) rather
    /// than a bool. previousDirection and visited block the way back in the same way as in findWayTo.
    /// </summary>
    public virtual int findWayObjNotOnPath (Transform initialTarget, int previousDirection, int found, Transform obj, HashSet<Transform> visited = null)
    {
        // Callers pass their shared set, so a new one is only created for a direct call with no
        // set.
        if (visited == null) visited = new HashSet<Transform>();
        // 0 keeps a revisited waypoint from deciding anything, so the caller moves on to its next
        // direction.
        if (!visited.Add(transform)) return 0;
        // obj is tested before the target, so when both fall in this waypoint's bounds the branch
        // reports 2.
        if(LookRotation_TowardsTarget.isInsideWaypointBounds(obj.transform.position) != null
            && LookRotation_TowardsTarget.isInsideWaypointBounds(obj.transform.position) == transform)
        {
            return 2;
        }
        else if (LookRotation_TowardsTarget.isInsideWaypointBounds(initialTarget.transform.position) != null
            && LookRotation_TowardsTarget.isInsideWaypointBounds(initialTarget.transform.position) == transform)
        {
            return 1;
        }
        else
        {
            // The link back to the caller is skipped. If North is skipped, found keeps its
            // incoming value, which callers only pass as 0.
            if (WpNorth != null && previousDirection != 2)
            {
                if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpNorth, myLayerMask)
                        && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpNorth, myLayerMask))
                {
                    if (Vector3.Distance(transform.position, initialTarget.position) < Vector3.Distance(transform.position, obj.position))
                    {
                        found = 1;
                    }
                    else
                    {
                        found = 2;
                    }
                }
                else
                {
                    if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpNorth, myLayerMask))
                    {
                        found = 1;
                    }
                    if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpNorth, myLayerMask))
                    {
                        found = 2;
                    }
                }


                    // Only an undecided link recurses. A deeper 1 or 2 comes back into found and
                    // is judged at the check that follows.
                    if (found == 0)
                        found = (WpNorth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(initialTarget, 0, found, obj, visited);
                }
            // A 1 from North ends the search with 1. Otherwise found is reset and East is tried,
            // as in findWayToFirstObjNotOnPath.
            if (found != 1)
            {
                found = 0;
                if (WpEast != null && previousDirection != 3)
                {
                    if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpEast, myLayerMask)
                        && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpEast, myLayerMask))
                    {
                        if (Vector3.Distance(transform.position, initialTarget.position) < Vector3.Distance(transform.position, obj.position))
                        {
                            found = 1;
                        }
                        else
                        {
                            found = 2;
                        }
                    }
                    else
                    {
                        if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpEast, myLayerMask))
                        {
                            found = 1;
                        }
                        if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpEast, myLayerMask))
                        {
                            found = 2;
                        }
                    }


                    if (found == 0)
                        found = (WpEast.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(initialTarget, 1, found, obj, visited);
                }
                if (found != 1)
                {
                    found = 0;
                    if (WpSouth != null && previousDirection != 0)
                    {
                        if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpSouth, myLayerMask)
                        && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpSouth, myLayerMask))
                        {
                            if (Vector3.Distance(transform.position, initialTarget.position) < Vector3.Distance(transform.position, obj.position))
                            {
                                found = 1;
                            }
                            else
                            {
                                found = 2;
                            }
                        }
                        else
                        {
                            if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpSouth, myLayerMask))
                            {
                                found = 1;
                            }
                            if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpSouth, myLayerMask))
                            {
                                found = 2;
                            }
                        }



                        if (found == 0)
                            found = (WpSouth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(initialTarget, 2, found, obj, visited);
                    }
                    if (found != 1)
                    {
                        found = 0;
                        if (WpWest != null && previousDirection != 1)
                        {
                            if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpWest, myLayerMask)
                                && LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpWest, myLayerMask))
                            {
                                if (Vector3.Distance(transform.position, initialTarget.position) < Vector3.Distance(transform.position, obj.position))
                                {
                                    found = 1;
                                }
                                else
                                {
                                    found = 2;
                                }
                            }
                            else
                            {
                                if (LookRotation_TowardsTarget.isInBetweenWaypoints(initialTarget, transform, WpWest, myLayerMask))
                                {
                                    found = 1;
                                }
                                if (LookRotation_TowardsTarget.isInBetweenWaypoints(obj, transform, WpWest, myLayerMask))
                                {
                                    found = 2;
                                }
                            }


                            if (found == 0)
                                found = (WpWest.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayObjNotOnPath(initialTarget, 3, found, obj, visited);
                        }

                        // This nested expression returns found unchanged for 0, 1 or 2, and 0 for
                        // any other value.
                        return (found == 1) ? 1 : (found == 0) ? 0 : (found == 1) ? 1 : (found == 2) ? 2 : 0;

                    }
                    else
                        return 1;

                }
                else
                    return 1;

            }
            else
                return 1;
        }
    }


    /// <summary>
    /// Reports whether a route exists from this waypoint to the waypoint nearest the target that
    /// findClosestWPToTargetIncludeItself picks, using only links whose rays pass the character
    /// test. The lookup is repeated for each direction tried.
    /// </summary>
    public virtual bool findWayToFirstNoCharacterOnPath(Transform target)
    {
        // characterFound is a fixed true used only for comparing, so found == characterFound
        // simply means a route was found.
        bool characterFound = true;
        bool found = false;

        // Standing on the target itself counts as a route. Here target is compared with this
        // waypoint's Transform, while the searches compare against the nearest waypoint.
        if (transform == target)
        {
            return true;
        }
        else
        {
            //check North
            if (WpNorth != null)
                found = findWayNoCharacterOnPath(LookRotation_TowardsTarget.findClosestWPToTargetIncludeItself(target, myLayerMask), WpNorth, 0, found);
            // The calls above run on this component itself, so each direction starts its own
            // search here with a fresh visited set, barring only the opposite side at the first
            // level.
            if (found == characterFound)
            {
                return found;
            }
            else
            {
                //check East
                if (WpEast != null)
                    found = findWayNoCharacterOnPath(LookRotation_TowardsTarget.findClosestWPToTargetIncludeItself(target, myLayerMask), WpEast, 1, found);
                if (found == characterFound)
                {
                    return found;
                }
                else
                {
                    //check South
                    if (WpSouth != null)
                        found = findWayNoCharacterOnPath(LookRotation_TowardsTarget.findClosestWPToTargetIncludeItself(target, myLayerMask), WpSouth, 2, found);
                    if (found == characterFound)
                    {
                        return found;
                    }
                    else
                    {
                        //check West
                        if (WpWest != null)
                            found = findWayNoCharacterOnPath(LookRotation_TowardsTarget.findClosestWPToTargetIncludeItself(target, myLayerMask), WpWest, 3, found);

                        // false means no direction's search reached the goal waypoint.
                        return found;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Follows a neighbour only when the ray along that link, filtered by characterLayermask, hits
    /// something not tagged "Ghost" or "Player". A miss or a character in the way leaves that
    /// direction unexplored, as does a waypoint already in visited. Returns true once this node is
    /// the goal waypoint.
    /// </summary>
    public virtual bool findWayNoCharacterOnPath(Transform initialTarget, Transform target, int previousDirection, bool found, HashSet<Transform> visited = null)
    {
        // A call with no set, such as each top-level call from findWayToFirstNoCharacterOnPath,
        // gets a fresh one; recursive calls share it.
        if (visited == null) visited = new HashSet<Transform>();
        if (!visited.Add(transform)) return false;
        // characterFound is a fixed true; comparing found with it is the same as testing found.
        bool characterFound = true;
        RaycastHit hit = new RaycastHit();

        // The goal is checked before any ray, so the goal waypoint counts as reached whatever
        // stands next to it.
        if (transform == initialTarget)
        {
            return true;
        }
        else
        {
            // The ray is cast before the direction and null checks, so it runs even for a blocked
            // or empty direction. Only a hit that passes the tag test lets the search follow the
            // link.
            if (Physics.Raycast(transform.position, Vector3.forward, out hit, float.PositiveInfinity, characterLayermask)
                && previousDirection != 2 && WpNorth != null
                && hit.collider.gameObject.tag != "Ghost" && hit.collider.gameObject.tag != "Player")
                found = (WpNorth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayNoCharacterOnPath(initialTarget, WpNorth, 0, found, visited);
            // A true from the North branch is returned at once. A false, or a skipped branch that
            // kept the incoming false, moves on to East.
            if (found == characterFound)
            {
                return found;
            }
            else
            {
                //check East
                if (Physics.Raycast(transform.position, Vector3.right, out hit, float.PositiveInfinity, characterLayermask)
                    && previousDirection != 3 && WpEast != null
                    && hit.collider.gameObject.tag != "Ghost" && hit.collider.gameObject.tag != "Player")
                    found = (WpEast.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayNoCharacterOnPath(initialTarget, WpEast, 1, found, visited);
                if (found == characterFound)
                {
                    return found;
                }
                else
                {
                    //check South
                    if (Physics.Raycast(transform.position, Vector3.back, out hit, float.PositiveInfinity, characterLayermask)
                    && previousDirection != 0 && WpSouth != null
                    && hit.collider.gameObject.tag != "Ghost" && hit.collider.gameObject.tag != "Player")
                        found = (WpSouth.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayNoCharacterOnPath(initialTarget, WpSouth, 2, found, visited);
                    if (found == characterFound)
                    {
                        return found;
                    }
                    else
                    {
                        //check West
                        if (Physics.Raycast(transform.position, Vector3.left, out hit, float.PositiveInfinity, characterLayermask)
                        && previousDirection != 1 && WpWest != null
                        && hit.collider.gameObject.tag != "Ghost" && hit.collider.gameObject.tag != "Player")
                            found = (WpWest.gameObject.GetComponent("Waypoint_SendMessage") as Waypoint_SendMessage).findWayNoCharacterOnPath(initialTarget, WpWest, 3, found, visited);

                        // After North, East and South gave nothing, this is the West result, or
                        // the unchanged incoming value when West was skipped.
                        return found;
                    }
                }
            }
        }
    }
}

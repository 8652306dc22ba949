/*
 * Keeps a spatial index of remote-range objects grouped by grid cell and answers two kinds of
 * question: which objects are in range of a point or of another object, and which objects are
 * connected to a point through chains of links. Range searches look only at the 3x3 block of cells
 * around the query cell and compare squared XZ distances, so height is ignored. Connectivity is a
 * breadth-first walk over each object's Neighbors links, seeded by a range search. The walk uses
 * the objects' shared BFSChecked flag as its visited mark, so two walks must not run interleaved.
 * Optional CheckConditions filtering decides whether failing objects block the walk, and a
 * coroutine on GameControllerSecond refreshes the player's neighbour list every two seconds.
 */
using UltimateSurvival;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.RemoteControlling
{
    public class RemoteRangeController
    {
        /// <summary>
        /// Two-level index: the outer key is the cell x, the inner key the cell y, and each entry
        /// holds the objects registered in that cell. Cells are created on demand and never
        /// removed, so a cell emptied by removals stays as an empty list.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<IRemoteRange>>> remoteRangeObjectsList = new Dictionary<int, Dictionary<int, List<IRemoteRange>>>();
        /// <summary>
        /// Reusable result list for the GetRemoteRangeObjectConnectionList overload that takes no
        /// list of its own; each such call clears and refills it, so its contents belong to the
        /// most recent call.
        /// </summary>
        private List<IRemoteRange> bFSListCache = new List<IRemoteRange>();

        /// <summary>
        /// Empties the walk list and resets BFSChecked on every object in the index, so a fresh
        /// walk starts with nothing visited.
        /// </summary>
        private void ClearAllBFSChecked(ref List<IRemoteRange> bFSList)
        {
            bFSList.Clear();

            foreach (var dictKey in remoteRangeObjectsList.Values)
            {
                foreach (var listKey in dictKey.Values)
                {
                    foreach (var remoteRangeObject in listKey)
                    {
                        remoteRangeObject.BFSChecked = false;
                    }
                }
            }
        }

        public void AddRemoteRangeObject(IRemoteRange remoteRangeObject)
        {
            // Removal and searches use the same cell conversion, so an object is found only while
            // its position still maps to the cell it was added under.
            StandardCords.Cords cords = StandardCords.GetCordsPosition(remoteRangeObject.Transform.position, false);

            AddRemoteRangeObjectToList(remoteRangeObject, cords);
        }

        /// <summary>
        /// Creates the x and y buckets when they are missing, then appends; adding the same object
        /// twice leaves two entries in its cell.
        /// </summary>
        protected void AddRemoteRangeObjectToList(IRemoteRange remoteRangeObject, StandardCords.Cords cords)
        {
            if (!remoteRangeObjectsList.ContainsKey(cords.x))
                remoteRangeObjectsList.Add(cords.x, new Dictionary<int, List<IRemoteRange>>());

            Dictionary<int, List<IRemoteRange>> dict = remoteRangeObjectsList[cords.x];

            if (!dict.ContainsKey(cords.y))
                dict.Add(cords.y, new List<IRemoteRange>());

            dict[cords.y].Add(remoteRangeObject);
        }

        public void RemoveRemoteRangeObject(IRemoteRange remoteRangeObject)
        {
            StandardCords.Cords cords = StandardCords.GetCordsPosition(remoteRangeObject.Transform.position, false);

            // Both indexers throw KeyNotFoundException if the current position maps to a cell that
            // was never created, for example after the object moved; if the cell exists but lacks
            // the object, List.Remove just returns false.
            remoteRangeObjectsList[cords.x][cords.y].Remove(remoteRangeObject);
            // Drops the back-links, so later walks from other objects no longer reach this one;
            // the object's own Neighbors list is left unchanged.
            foreach (var neighbor in remoteRangeObject.Neighbors) neighbor.Neighbors.Remove(remoteRangeObject);
        }

        /// <summary>
        /// Recomputes the neighbours of a position into the caller's list, which is cleared first,
        /// and returns the first neighbour in search order whose ID appears in remoteRangeObjectsId
        /// through connectionBy; with no match, connectionBy is null and the result is false.
        /// </summary>
        public bool CheckIsInRemoteRange(Vector3 actualPosition,ref List <IRemoteRange> neighbors, List<int> remoteRangeObjectsId, out IRemoteRange connectionBy, bool checkConditions)
        {
            neighbors.Clear();

            SearchNeighbours(actualPosition, ref neighbors, checkConditions);

            foreach (var ngbr in neighbors)
            {
                if (remoteRangeObjectsId.Contains(ngbr.ID))
                {
                    connectionBy = ngbr;
                    return true;
                }
            }

            connectionBy = null;

            return false;
        }

        /// <summary>
        /// Same ID match as the position overload, but over a neighbour list the caller already
        /// holds, so no search runs and the list is not cleared.
        /// </summary>
        public bool CheckIsInRemoteRange(List<IRemoteRange> neighbors, List<int> remoteRangeObjectsId, out IRemoteRange connectionBy, bool checkConditions)
        {
            foreach (var neighbor in neighbors)
            {
                if (remoteRangeObjectsId.Contains(neighbor.ID))
                {
                    connectionBy = neighbor;
                    return true;
                }
            }

            connectionBy = null;

            return false;
        }

        /// <summary>
        /// Two objects connect when their XZ distance is below the sum of their ranges; comparing
        /// squares avoids a square root. Example: ranges 3 and 4 give a limit of 49; XZ positions
        /// (0,0) and (4,4) give 32, in range, while (5,5) gives 50, out of range. The comparison is
        /// strict, so a distance exactly equal to the sum is out.
        /// </summary>
        private bool IsInRange(IRemoteRange remoteRangeObject1, IRemoteRange remoteRangeObject2)
        {
            return Vector2.SqrMagnitude(remoteRangeObject1.Transform.position.Vector2_XZ() - remoteRangeObject2.Transform.position.Vector2_XZ()) < Mathf.Pow((remoteRangeObject1.Range + remoteRangeObject2.Range), 2);
        }

        /// <summary>
        /// Against a single point, only this object's own RangeSqr is compared with the squared XZ
        /// distance, not a sum of ranges.
        /// </summary>
        private bool IsInRange(IRemoteRange remoteRangeObject, Transform anotherObject)
        {
            return Vector2.SqrMagnitude(remoteRangeObject.Transform.position.Vector2_XZ() - anotherObject.transform.position.Vector2_XZ()) < remoteRangeObject.RangeSqr;
        }

        private bool IsInRange(IRemoteRange remoteRangeObject, Vector3 anotherObjectPosition)
        {
            return Vector2.SqrMagnitude(remoteRangeObject.Transform.position.Vector2_XZ() - anotherObjectPosition.Vector2_XZ()) < remoteRangeObject.RangeSqr;
        }

        /// <summary>
        /// Each search uses these to choose once, before its loops, between the plain range tests
        /// and the variants that also require CheckConditions.
        /// </summary>
        private delegate bool ConditionDelegateRemoteObject(IRemoteRange remoteRangeObject1, IRemoteRange remoteRangeObject2);
        private delegate bool ConditionDelegateAnotherObject(IRemoteRange remoteRangeObject, Vector3 anotherObjectPosition);

        /// <summary>
        /// Only the first argument's conditions are tested; the searches pass the candidate first,
        /// so the query object's own conditions are checked separately.
        /// </summary>
        private bool IsInRangeCheckConditions(IRemoteRange remoteRangeObject1, IRemoteRange remoteRangeObject2)
        {
            if (!remoteRangeObject1.CheckConditions())
                return false;

            return IsInRange(remoteRangeObject1, remoteRangeObject2);
        }

        private bool IsInRangeCheckConditions(IRemoteRange remoteRangeObject, Transform anotherObject)
        {
            if (!remoteRangeObject.CheckConditions())
                return false;

            return IsInRange(remoteRangeObject, anotherObject);
        }

        private bool IsInRangeCheckConditions(IRemoteRange remoteRangeObject, Vector3 anotherObjectPosition)
        {
            if (!remoteRangeObject.CheckConditions())
                return false;

            return IsInRange(remoteRangeObject, anotherObjectPosition);
        }

        /// <summary>
        /// Makes the links two-way: each object already in this object's Neighbors gets this object
        /// added to its own list. It must run after this object's Neighbors list is filled, and
        /// calling it twice adds duplicate back-links.
        /// </summary>
        public void AddRemoteControllerObjectToNeightbours(IRemoteRange remoteRangeObject)
        {
            for (int i = 0; i < remoteRangeObject.Neighbors.Count; i++)
            {
                remoteRangeObject.Neighbors[i].Neighbors.Add(remoteRangeObject);
            }
        }

        /// <summary>
        /// Appends to neighbors, without clearing it, every other indexed object in the 3x3 cells
        /// around this object that is within range by the summed-range test. With checkConditions,
        /// nothing is added when this object fails its own conditions, and each candidate must also
        /// pass. Example: an object in cell (2,5) scans x 1 to 3 and y 4 to 6, so objects two or
        /// more cells away are never found, even if their ranges would reach.
        /// </summary>
        public void SearchNeighbours(IRemoteRange remoteRangeObject, ref List<IRemoteRange> neighbors, bool checkConditions)
        {
            if (checkConditions)
            {
                if (!remoteRangeObject.CheckConditions())
                    return;
            }

            ConditionDelegateRemoteObject conditionDelegateRemoteObject;

            if (checkConditions)
                conditionDelegateRemoteObject = IsInRangeCheckConditions;
            else
                conditionDelegateRemoteObject = IsInRange;

            StandardCords.Cords cords = StandardCords.GetCordsPosition(remoteRangeObject.Transform.position, false);

            for (int x = cords.x - 1; x <= cords.x + 1; x++)
            {
                if (!remoteRangeObjectsList.ContainsKey(x))
                    continue;

                Dictionary<int, List<IRemoteRange>> dict = remoteRangeObjectsList[x];

                for (int y = cords.y - 1; y <= cords.y + 1; y++)
                {
                    if (!dict.ContainsKey(y))
                        continue;

                    foreach (var otherRemoteRangeObjects in dict[y])
                    {
                        // A reference comparison keeps an object from listing itself.
                        if (otherRemoteRangeObjects == remoteRangeObject)
                            continue;

                        if (conditionDelegateRemoteObject(otherRemoteRangeObjects, remoteRangeObject))
                            neighbors.Add(otherRemoteRangeObjects);
                    }
                }
            }
        }

        /// <summary>
        /// Position variant: appends, without clearing, the objects in the 3x3 cells around the
        /// point whose own range covers it, and optionally requires their conditions to pass.
        /// </summary>
        public void SearchNeighbours(Vector3 anotherObjectPosition, ref List<IRemoteRange> neighbors, bool checkConditions)
        {
            ConditionDelegateAnotherObject conditionDelegateAnotherObject;

            if (checkConditions)
                conditionDelegateAnotherObject = IsInRangeCheckConditions;
            else
                conditionDelegateAnotherObject = IsInRange;

            StandardCords.Cords cords = StandardCords.GetCordsPosition(anotherObjectPosition, false);

            for (int x = cords.x - 1; x <= cords.x + 1; x++)
            {
                if (!remoteRangeObjectsList.ContainsKey(x))
                    continue;

                Dictionary<int, List<IRemoteRange>> dict = remoteRangeObjectsList[x];

                for (int y = cords.y - 1; y <= cords.y + 1; y++)
                {
                    if (!dict.ContainsKey(y))
                        continue;

                    foreach (var otherRemoteRangeObjects in dict[y])
                    {
                        if (conditionDelegateAnotherObject(otherRemoteRangeObjects, anotherObjectPosition))
                            neighbors.Add(otherRemoteRangeObjects);
                    }
                }
            }
        }

        /// <summary>
        /// Splits in-range objects into those that pass CheckConditions and those that fail;
        /// objects out of range go into neither list. Neither list is cleared here.
        /// </summary>
        public void SearchNeighbours (Vector3 anotherObjectPosition, ref List<IRemoteRange> neighbors, ref List<IRemoteRange> neighborsConditionNotPassed)
        {
            ConditionDelegateAnotherObject conditionDelegateAnotherObject = IsInRangeCheckConditions;

            StandardCords.Cords cords = StandardCords.GetCordsPosition(anotherObjectPosition, false);

            for (int x = cords.x - 1; x <= cords.x + 1; x++)
            {
                if (!remoteRangeObjectsList.ContainsKey(x))
                    continue;

                Dictionary<int, List<IRemoteRange>> dict = remoteRangeObjectsList[x];

                for (int y = cords.y - 1; y <= cords.y + 1; y++)
                {
                    if (!dict.ContainsKey(y))
                        continue;

                    foreach (var otherRemoteRangeObjects in dict[y])
                    {
                        // The first test fails either on conditions or on range, so the range-only
                        // retest sends only condition failures to the second list.
                        if (conditionDelegateAnotherObject(otherRemoteRangeObjects, anotherObjectPosition))
                            neighbors.Add(otherRemoteRangeObjects);
                        else if (IsInRange(otherRemoteRangeObjects, anotherObjectPosition))
                            neighborsConditionNotPassed.Add(otherRemoteRangeObjects);
                    }
                }
            }
        }

        /// <summary>
        /// The caller receives only IDs, appended to remoteRangeObjectsId, which is not cleared.
        /// </summary>
        public void GetRemoteRangeObjectConnectionList(Vector3 startPosition, ref List<int> remoteRangeObjectsId, bool checkConditions)
        {
            GetRemoteRangeObjectConnectionList(startPosition, ref bFSListCache, ref remoteRangeObjectsId, checkConditions);
        }

        /// <summary>
        /// Breadth-first connection search. The list is seeded with objects in range of
        /// startPosition, then grown through Neighbors links. The index loops read bFSList.Count on
        /// every pass, so items appended during expansion are expanded in turn, and the list acts
        /// as the queue. At the end each collected ID is appended to remoteRangeObjectsId, which is
        /// not cleared.
        /// </summary>
        public void GetRemoteRangeObjectConnectionList(Vector3 startPosition, ref List<IRemoteRange> bFSList, ref List<int> remoteRangeObjectsId, bool checkConditions)
        {
            ClearAllBFSChecked(ref bFSList);

            SearchNeighbours(startPosition, ref bFSList, checkConditions);

            // Seeds are marked visited before expansion, so links that lead back to them add
            // nothing.
            foreach (var item in bFSList)
            {
                item.BFSChecked = true;
            }

            if (!checkConditions)
            {
                for (int i = 0; i < bFSList.Count; i++)
                {
                    BFSMethod(bFSList[i], ref bFSList);
                }
            }
            else
            {
                // With conditions on, a neighbour that fails is still marked visited but is not
                // added, so it is never expanded and the walk cannot pass through it.
                for (int i = 0; i < bFSList.Count; i++)
                {
                    BFSMethodCheckCondition(bFSList[i], ref bFSList);
                }
            }

            foreach (var item in bFSList)
            {
                remoteRangeObjectsId.Add(item.ID);
            }
        }

        /// <summary>
        /// Condition-aware walk that also records objects that were reached but blocked by failing
        /// conditions in bFSListConditionNotPassed, which is cleared here. This lets
        /// CheckRemoteRangeObjectsIdNotNeedsRegenerate tell later whether any of them has changed
        /// state.
        /// </summary>
        public void GetRemoteRangeObjectConnectionList(Vector3 startPosition,
            ref List<IRemoteRange> bFSList, ref List<IRemoteRange> bFSListConditionNotPassed, ref List<int> remoteRangeObjectsId, bool setListChecked = true)
        {
            ClearAllBFSChecked(ref bFSList);

            bFSListConditionNotPassed.Clear();

            SearchNeighbours(startPosition, ref bFSList, ref bFSListConditionNotPassed);

            foreach (var item in bFSList)
            {
                item.BFSChecked = true;
            }

            // When false, failing seeds stay unvisited, so the walk can reach them again through
            // another object's links and test their conditions a second time.
            if (setListChecked) //jeżeli ma zażądać aby obiekty, dla któych nie spełnione są warunki zostały zapisane jako sprawdzone
            {
                foreach (var item in bFSListConditionNotPassed)
                {
                    item.BFSChecked = true;
                }
            }

            for (int i = 0; i < bFSList.Count; i++)
            {
                BFSMethodCheckCondition(bFSList[i], ref bFSList, ref bFSListConditionNotPassed);
            }

            foreach (var item in bFSList)
            {
                remoteRangeObjectsId.Add(item.ID);
            }
        }

        public void GetRemoteRangeObjectConnectionListForPlayer(Vector3 startPosition,
            ref List<IRemoteRange> bFSList, ref List<IRemoteRange> bFSListConditionNotPassed, ref List<int> remoteRangeObjectsId)
        {
            GetRemoteRangeObjectConnectionList(startPosition,
                ref bFSList, ref bFSListConditionNotPassed, ref remoteRangeObjectsId, false);
        }

        /// <summary>
        /// Unconditional expansion step: each neighbour not yet visited is marked and appended, so
        /// an object enters the list at most once per walk.
        /// </summary>
        private void BFSMethod(IRemoteRange startObject, ref List<IRemoteRange> bFSList)
        {
            foreach (var item in startObject.Neighbors)
            {
                if (!item.BFSChecked)
                {
                    item.BFSChecked = true;
                    bFSList.Add(item);
                }
            }
        }

        private void BFSMethodCheckCondition(IRemoteRange startObject, ref List<IRemoteRange> bFSList)
        {
            foreach (var item in startObject.Neighbors)
            {
                if (!item.BFSChecked)
                {
                    item.BFSChecked = true;

                    if (item.CheckConditions())
                        bFSList.Add(item);
                }
            }
        }

        /// <summary>
        /// An object that passes now is removed from the failed list if an earlier step placed it
        /// there, then joins the walk. One that fails is appended to the failed list and, since it
        /// is already marked visited, this walk does not test it again.
        /// </summary>
        private void BFSMethodCheckCondition(IRemoteRange startObject, ref List<IRemoteRange> bFSList, ref List<IRemoteRange> bFSListConditionNotPassed)
        {
            foreach (var item in startObject.Neighbors)
            {
                if (!item.BFSChecked)
                {
                    item.BFSChecked = true;

                    if (item.CheckConditions())
                    {
                        if (bFSListConditionNotPassed.Contains(item))
                        {
                            bFSListConditionNotPassed.Remove(item);
                        }

                        bFSList.Add(item);
                    }
                    else
                    {
                        bFSListConditionNotPassed.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Handle of the running refresh coroutine; null means none is running, which lets the
        /// start and stop methods avoid a second start or a stop of nothing.
        /// </summary>
        private Coroutine refreshPlayerNieghboursCor;

        public void StartRefreshPlayerNieghboursEnumerator()
        {
            if (refreshPlayerNieghboursCor == null)
                refreshPlayerNieghboursCor = GameControllerSecond.Instance.StartCoroutine(RefreshPlayerNieghboursEnumerator());
        }

        public void StopRefreshPlayerNieghboursEnumerator()
        {
            if (refreshPlayerNieghboursCor != null)
            {
                GameControllerSecond.Instance.StopCoroutine(refreshPlayerNieghboursCor);
                refreshPlayerNieghboursCor = null;
            }
        }

        /// <summary>
        /// Runs until stopped: it refreshes at once, then again after every two seconds of scaled
        /// game time.
        /// </summary>
        private IEnumerator RefreshPlayerNieghboursEnumerator()
        {
            while (true)
            {
                RefreshPlayerNieghbours();

                yield return new WaitForSeconds(2);
            }
        }

        /// <summary>
        /// Clears and refills GameControllerSecond's player neighbour list with condition-passing
        /// objects in range of the local player. The list is passed by ref so the search fills that
        /// shared list in place.
        /// </summary>
        private void RefreshPlayerNieghbours()
        {
            GameControllerSecond.Instance.playerRemoteRangeNeighbours.Clear();
            SearchNeighbours(GameController.LocalPlayer.transform.position, ref GameControllerSecond.Instance.playerRemoteRangeNeighbours, true);
        }

        /// <summary>
        /// Tells whether a cached connection result still holds: false as soon as any connected
        /// object fails its conditions; an empty list gives true.
        /// </summary>
        public bool CheckRemoteRangeObjectsIdNotNeedsRegenerate(List<IRemoteRange> remoteRangeConnectionObjects)
        {
            foreach (var remoteRange in remoteRangeConnectionObjects)
            {
                if (!remoteRange.CheckConditions())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Also false when any object that failed before now passes, since it could open new
        /// connections; true only if no object in either list has changed side.
        /// </summary>
        public bool CheckRemoteRangeObjectsIdNotNeedsRegenerate(List<IRemoteRange> remoteRangeConnectionObjects, List<IRemoteRange> remoteRangeConnectionObjectsConditionsNotPassed)
        {
            foreach (var remoteRange in remoteRangeConnectionObjects)
            {
                if (!remoteRange.CheckConditions())
                    return false;
            }

            foreach (var remoteRange in remoteRangeConnectionObjectsConditionsNotPassed)
            {
                if (remoteRange.CheckConditions())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Forwards the visibility flag to every object in the index.
        /// </summary>
        public void ToggleVisabilityMapRangeSprite(bool value)
        {
            foreach (var dictKey in remoteRangeObjectsList.Values)
            {
                foreach (var listKey in dictKey.Values)
                {
                    foreach (var remoteRangeObject in listKey)
                    {
                        remoteRangeObject.ToggleVisabilityMapRangeSprite(value);
                    }
                }
            }
        }
    }

}

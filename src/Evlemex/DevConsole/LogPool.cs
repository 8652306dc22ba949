/*
 * Pools LogView objects under a holder so that log lines can be reused. Spawn returns the first
 * inactive view, or instantiates the prefab under the holder when all are active. It then
 * activates the view, moves it to the last sibling position and sets its text. Despawn only
 * deactivates a view, which makes it available to a later Spawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evlemex.DevConsole {
    public class LogHolder : MonoBehaviour {

    }

    public class LogPool {
        [SerializeField]
        private LogView logViewPrefab;
        [SerializeField]
        private LogHolder holder;
        [SerializeField]
        private int initialCount = 10;

        private List<LogView> logViews = new List<LogView>();
        
        public LogPool(LogHolder holder, LogView logViewPrefab) {
            this.holder = holder;
            this.logViewPrefab = logViewPrefab;
            // The view passed in is kept in the list as well, so it can be handed out too whenever
            // it is inactive.
            logViews.Add(logViewPrefab);

            // Each pass spawns and then immediately despawns a view, so later passes can reuse a
            // view that an earlier pass released.
            for (int i = 0; i < initialCount - 1; i++)
            {
                var log = Spawn(string.Empty);
                Despawn(log);
            }
        }

        public LogView Spawn(string message) {
            LogView newLogView = logViews.FirstOrDefault(v => !v.gameObject.activeSelf);

            if(!newLogView) {
                newLogView = SpawnObject();
            }

            newLogView.gameObject.SetActive(true);
            // Makes the view the last child of its parent, which puts it after the existing lines
            // in the holder.
            newLogView.transform.SetAsLastSibling();
            Reinitialize(message, newLogView);

            return newLogView;
        }

        private LogView SpawnObject() {
            var spawnedLogView = UnityEngine.Object.Instantiate(logViewPrefab, holder.transform);
            logViews.Add(spawnedLogView);
            OnSpawned(spawnedLogView);

            return spawnedLogView;
        }

        public void Despawn(LogView view) {
            view.gameObject.SetActive(false);
        }

        private void OnSpawned(LogView item) {
            item.transform.SetParent(holder.transform);
        }

        protected void Reinitialize(string text, LogView item) {
            item.ShowText(text);
        }
    }
}

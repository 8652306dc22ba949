// Stand-in for Rewired's Input Manager (Rewired.InputManager): the scene object holding the authored actions, map categories, keyboard layouts and keyboard maps; it hands them to ReInput and player 0, then loads the saved user data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        [Serializable] public class Named { public int id; public string name; }
        [Serializable] public class Key { public string action; public KeyCode key; public Pole contribution; }
        [Serializable] public class KeyboardMap { public string category; public string layout = "Default"; public bool enabled; public List<Key> keys = new List<Key>(); }

        /// <summary>
        /// These flat lists stand for the authored data, and only keyboard maps can be authored
        /// here; Rewired's Input Manager keeps its actions, categories, layouts and maps for every
        /// controller type in data edited in the Rewired Editor.
        /// </summary>
        [SerializeField] List<Named> actions = new List<Named>();
        [SerializeField] List<Named> mapCategories = new List<Named>();
        [SerializeField] List<Named> keyboardLayouts = new List<Named> { new Named { id = 0, name = "Default" } };
        [SerializeField] List<KeyboardMap> keyboardMaps = new List<KeyboardMap>();

        void Awake()
        {
            var mapping = ReInput.mapping;
            mapping.m_Actions.AddRange(actions.Select(a => new InputAction { id = a.id, name = a.name, descriptiveName = a.name }));
            mapping.m_MapCategories.AddRange(mapCategories.Select(c => new InputMapCategory { id = c.id, name = c.name, descriptiveName = c.name }));
            mapping.m_Layouts.AddRange(keyboardLayouts.Select(l => (ControllerType.Keyboard, new InputLayout { id = l.id, name = l.name, descriptiveName = l.name })));
            foreach (var d in keyboardMaps)
            {
                var map = new ControllerMap
                {
                    controller = ReInput.controllers.Keyboard, categoryName = d.category, layoutName = d.layout, enabled = d.enabled, m_EnabledByDefault = d.enabled,
                    categoryId = mapCategories.First(c => c.name == d.category).id, layoutId = keyboardLayouts.First(l => l.name == d.layout).id,
                };
                foreach (var k in d.keys) map.m_Elements.Add(ActionElementMap.ForElement(map, mapping.GetAction(k.action).id, (int)k.key, k.contribution));
                ReInput.players.GetPlayer(0).controllers.maps.m_Maps.Add(map);
            }
            ReInput.userDataStore?.Load();
        }

        void OnDestroy()
        {
            ReInput.mapping.m_Actions.Clear();
            ReInput.mapping.m_MapCategories.Clear();
            ReInput.mapping.m_Layouts.Clear();
            ReInput.players.GetPlayer(0).controllers.maps.m_Maps.Clear();
        }
    }
}

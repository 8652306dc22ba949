using System.Collections.Generic;
using UnityEngine;

public class HotbarVisible : MonoBehaviour
{
    public GameObject[] objectToHideWith;          // разные объекты из которых составляется хотбар, которые нужно скрывать
    private static bool isVisible = false;	       // видимость хотбара
    /// <summary>
    /// These lists are static, so SetVisible works without an instance and every instance shares
    /// one set.
    /// </summary>
    static List<GameObject> Slots = new List<GameObject>(); // лист со слотами, которые есть в хотбаре
    static List<GameObject> objectToHideWithStatic = new List<GameObject>(); // объекты которые есть в массиве objectToHideWith

    private void Awake()
    {
        // Each Awake replaces the lists with its own objects, so the last hotbar to wake controls
        // visibility.
        Slots.Clear();

        for (int i = 0; i < this.transform.childCount; i++)
        {
            Slots.Add(this.transform.GetChild(i).gameObject);
        }

        objectToHideWithStatic.Clear();

        for (int i = 0; i < objectToHideWith.Length; i++)
        {
            objectToHideWithStatic.Add(objectToHideWith[i]);
        }
    }

    private void Start()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Устанавливает видимость хотбара
    /// </summary>
    public static void SetVisible(bool _visible)
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            // установка видимости для всех слотов
            if (Slots[i])
                Slots[i].SetActive(_visible);
        }

        foreach (var item in objectToHideWithStatic)
        {
            // установка видимости для объектов, которые дополняют хотбар
            if (item)
                item.SetActive(_visible);
        }

        isVisible = _visible;
    }

    /// <summary>
    /// Получить видимость хотбара
    /// </summary>
    public static bool GetVisible()
    {
        return isVisible;
    }
}

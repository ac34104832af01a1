/*
 * Moves UI selection to the next object in inputList when Tab is pressed, wrapping from the last
 * entry back to the first. Update only acts when the EventSystem's current selection is one of the
 * listed objects, so Tab does nothing anywhere else. The order of inputList is the focus order.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class TabInputField : MonoBehaviour
{
    public List<GameObject> inputList = new List<GameObject>();
    EventSystem system;

    void Start()
    {
        system = EventSystem.current;
    }

    void Update()
    {
        // Shift is not checked, so Shift+Tab also moves forward.
        if (Input.GetKeyDown(KeyCode.Tab))
            if (inputList.Contains(system.currentSelectedGameObject))
            {
                GameObject next = NextInput(system.currentSelectedGameObject);

                system.SetSelectedGameObject(next);
            }
    }

    /// <summary>
    /// 上一个
    /// </summary>
    /// <returns></returns>
    private GameObject LastInput(GameObject input)
    {
        int index = IndexNow(input);
        // Wraps backwards: from index 0 it returns the last entry.
        if (index - 1 >= 0)
        {
            return inputList[index - 1].gameObject;
        }
        else
            return inputList[inputList.Count - 1].gameObject;
    }

    /// <summary>
    /// Linear search that returns 0 when the object is not in the list, so an unknown object is
    /// treated as the first entry.
    /// </summary>
    private int IndexNow(GameObject input)
    {
        int index = 0;
        for (int i = 0; i < inputList.Count; i++)
        {
            if (input == inputList[i])
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// 下一个
    /// </summary>
    /// <returns></returns>
    private GameObject NextInput(GameObject input)
    {
        int index = IndexNow(input);
        // Example with 3 entries: index 2 gives 3, which is not below 3, so focus wraps to entry
        // 0.
        if (index + 1 < inputList.Count)
        {
            return inputList[index + 1].gameObject;
        }
        else
            return inputList[0].gameObject;
    }

}

/*
 * Switches a row of tabs. Each index has an active object and an inactive object at the same
 * position in the two arrays. Switching swaps which one shows and then raises OnSwitch with the
 * new index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIToggles : MonoBehaviour
{
    public GameObject[] activeToggle;

    public GameObject[] notActiveToggle;

    public int current;
	
	
    [System.Serializable]
    public class OnSwitchCallback : UnityEvent<int> { }
	
    public OnSwitchCallback OnSwitch;
	
    public RectTransform[] togglesNotifications; 

    public void Start()
    {
        
    }

    public void SwitchToggle(int index)
    {
           
        // current and index must be valid positions in both arrays. Choosing the current index
        // leaves it active and still raises the event.
        activeToggle[current].SetActive(false);
        notActiveToggle[current].SetActive(true);
        current = index;
        activeToggle[current].SetActive(true);
        notActiveToggle[current].SetActive(false);
            
        OnSwitch.Invoke(current);
    }
	
}

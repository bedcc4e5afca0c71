/*
 * Shows or hides the first four name-effect objects together, and the array needs at least four
 * entries.
 */
using UnityEngine;

public class ToggleName : MonoBehaviour
{
    public GameObject[] nameEffectText;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            nameEffectText[i].SetActive(true);
        }
    }

    public void ToggleChanged(bool isHide)
    {
        for (int i = 0; i < 4; i++)
        {
            nameEffectText[i].SetActive(!isHide);
        }
    }
}

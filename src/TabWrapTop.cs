/*
 * Shows the left and right scroll arrows on a horizontal tab bar depending on how far the bar has
 * scrolled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabWrapTop : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollTopBar;
    GameObject LeftArrow;
    GameObject RightArrow;


    void Start()
    {
        LeftArrow = scrollTopBar.transform.Find("LeftArrow").gameObject;
        RightArrow = scrollTopBar.transform.Find("RightArrow").gameObject;

        scrollTopBar.onValueChanged.AddListener(OnScrollChanged);
    }

    private void OnScrollChanged(Vector2 scrollPosition)
    {
        // Normalized x runs from 0 at the left end to 1 at the right end. Within 0.01 of an end,
        // the arrow pointing that way is hidden.
        if (scrollPosition.x <= 0.01f)
        {
            LeftArrow.SetActive(false);
            RightArrow.SetActive(true);
        }
        else if (scrollPosition.x >= 0.99f)
        {
            RightArrow.SetActive(false);
            LeftArrow.SetActive(true);
        }
        else
        {
            LeftArrow.SetActive(true);
            RightArrow.SetActive(true);
        }


    }
}

/*
 * Shows one child explosion at a time and moves to the next on each click or tap, shaking the
 * camera on every press; Start shows the first selection.
 */
using UnityEngine;

public class ExplosionSwitchAndroid : MonoBehaviour
{
    public CameraShake cameraShake;
    public int selectedExplosion;

    void Start()
    {
        SelectExplosion();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            StartCoroutine(cameraShake.Shake(0.1f, 0.2f));
        }

        int previousExplosion = selectedExplosion;

        if (Input.GetMouseButtonDown(0))
        {
            // Wraps around: with 3 children, index 2 goes back to 0.
            if (selectedExplosion >= transform.childCount - 1)
            {
                selectedExplosion = 0;
            }
            else
            {
                selectedExplosion++;
            }
        }

        // Re-applies visibility only when the index changed, not every frame.
        if (previousExplosion != selectedExplosion)
        {
            SelectExplosion();
        }
    }

    void SelectExplosion()
    {
        int index = 0;
        // Activates only the child whose position matches selectedExplosion; if none matches, all
        // children are hidden.
        foreach (Transform explosion in transform)
        {
            if (index == selectedExplosion)
            {
                explosion.gameObject.SetActive(true);
            }
            else
            {
                explosion.gameObject.SetActive(false);
            }
            index++;
        }
    }
}

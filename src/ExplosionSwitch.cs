using UnityEngine;

/// <summary>
/// E selects the next child explosion and Q the previous one, and each press shakes the camera.
/// Only the selected child is active.
/// </summary>
public class ExplosionSwitch : MonoBehaviour
{
    public CameraShake cameraShake;
    public int selectedExplosion;
    // Start is called before the first frame update
    void Start()
    {
        SelectExplosion();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            StartCoroutine(cameraShake.Shake(0.1f, 0.2f));
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            StartCoroutine(cameraShake.Shake(0.1f, 0.2f));
        }

        // Saved before both keys are read, so E and Q in the same frame cancel out.
        int previousSelectedExplosion = selectedExplosion;

        if (Input.GetKeyDown(KeyCode.E))
        {
            // Wraps around: past the last child goes to 0, and below 0 goes to the last.
            if(selectedExplosion >= transform.childCount - 1)
            {
                selectedExplosion = 0;
            }
            else
            {
                selectedExplosion++;
            }
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            if (selectedExplosion <= 0)
            {
                selectedExplosion = transform.childCount - 1;
            }
            else
            {
                selectedExplosion--;
            }
        }

        // Children are switched only when the index changed. With one child the index stays 0.
        if(previousSelectedExplosion != selectedExplosion)
        {
            SelectExplosion();
        }
    }

    /// <summary>
    /// Activates the child at selectedExplosion and deactivates the rest. An out-of-range index
    /// leaves every child inactive.
    /// </summary>
    private void SelectExplosion()
    {
        //4. Transform이 있는 하위의 game Object만 계속 하나씩 넘겨줌으로써 indext값을 보고 activce를 true false한다 true 일때만 활성화 돼서 나는거임
        int i = 0;
        foreach (Transform explosion in transform)
        {
            if(i == selectedExplosion)
            {
                explosion.gameObject.SetActive(true);
            }
            else
            {
                explosion.gameObject.SetActive(false);
            }
            i++;
        }

    }


}

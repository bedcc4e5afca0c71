/*
 * Plays a touch effect where a touch begins. A single persistent instance converts the first
 * touch's screen position through the UI camera and activates the first inactive effect from a
 * fixed pool. Nothing is drawn until SetCamera or the inspector supplies a camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchViewer : Singleton<TouchViewer>
{
    [SerializeField] Camera UICamera;
    [SerializeField] GameObject[] touchEffectPool;
    private void Awake()
    {
        // A second TouchViewer destroys its own component and leaves the first one in charge.
        if(!IsNull() && Instance != this)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this);
    }

    public void SetCamera(Camera camera)
    {
        UICamera = camera;
    }

    private void Update()
    {
        if (UICamera == null)
            return;

        if (Input.touchCount <= 0)
            return;

        if (Input.GetTouch(0).phase == TouchPhase.Began) {
            var currentPos = GetCanvasPosition(Input.mousePosition);
            PlayTouchEffect(currentPos);
            return;
        }
        if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
        {
            var currentPos = GetCanvasPosition(Input.mousePosition);
            return;
        }
        if (Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            var currentPos = GetCanvasPosition(Input.mousePosition);
            return;
        }
    }

    private void PlayTouchEffect(Vector3 startPos)
    {
        for(int i = 0; i < touchEffectPool.Length;++i)
        {
            // An effect is reused once it is inactive again; if all effects are active, the touch
            // gets no effect.
            if (!touchEffectPool[i].activeSelf)
            {
                touchEffectPool[i].transform.position = startPos;
                touchEffectPool[i].SetActive(true);
                return;
            }
        }
    }

    private Vector3 GetCanvasPosition(Vector3 input)
    {
        Vector3 res = UICamera.ScreenToWorldPoint(input);
        // Depth is set to 0, so effects sit on the z = 0 plane.
        res.z = 0;
        return res;
    }
}

/*
 * Moves this object around the children of pointsParent as a closed loop. Each coroutine run
 * covers one leg from corner to corner and then starts the next run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointMoveCtr : MonoBehaviour
{
    List<Transform> cornerPointList = new List<Transform>();

    public Transform pointsParent;

    public int startPoint;
    public float loopTime;

    private void OnEnable()
    {
        StartCoroutine(EffectMove());
    }

    void Awake()
    {
        for (int i = 0; i < pointsParent.childCount; i++)
        {
            cornerPointList.Add(pointsParent.GetChild(i));
        }
    }

    IEnumerator EffectMove()
    {
        if (cornerPointList.Count == 0)
            yield break;

        // Snapping to the corner first makes up for the previous leg's last frame, where the lerp
        // fraction stops short of 1.
        transform.localPosition = cornerPointList[startPoint].localPosition;

        int nextPoint = startPoint + 1;
        if (nextPoint >= cornerPointList.Count)
        {
            nextPoint = 0;
        }

        // Each leg gets an equal share of loopTime; for example, loopTime 4 with four points gives
        // 1 second per leg. Unscaled time keeps the object moving while the time scale is 0.
        float time = loopTime / cornerPointList.Count;

        for (float runTime = time; runTime > 0; runTime -= Time.unscaledDeltaTime)
        {
            transform.localPosition = Vector3.Lerp(cornerPointList[startPoint].localPosition, cornerPointList[nextPoint].localPosition, (time - runTime) / time);
            yield return null;
        }

        startPoint++;
        if (startPoint >= cornerPointList.Count)
        {
            startPoint = 0;
        }

        StartCoroutine(EffectMove());
    }
}

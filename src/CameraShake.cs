using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public IEnumerator Shake(float duration, float magnitude)
    {
        Vector3 originalPos = transform.localPosition;

        // Starting at -0.15 adds 0.15 s, so a duration of 0.1 shakes for about 0.25 s.
        float elapsed = -0.15f;

        while (elapsed < duration)
        {
            // 1. low = -0.7f, high = 0.7 / 흔들림 범위, 작을수록 흔들림 덜함
            float x = Random.Range(-0.7f, 0.7f) * magnitude;
            float y = Random.Range(-0.7f, 0.7f) * magnitude;

            // x and y jitter around the starting position within ±0.7 × magnitude.
            transform.localPosition = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);

            elapsed += Time.deltaTime;

            yield return null;
        }

        // 2. 처음에 흔들렸던 카메라 원점으로 복귀
        transform.localPosition = originalPos;
    }
}

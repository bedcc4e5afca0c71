using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float rotationSpeed;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Speed is degrees per second, scaled by frame time so the spin is frame-rate independent.
        transform.Rotate(Vector3.down, rotationSpeed * Time.deltaTime);
    }
}

using UnityEngine;

public class HS_FrontMover : MonoBehaviour {

    //-----public-----//
    public float speed = 15.0f; //이동 속도
    public float drug = 1.0f; //프레임당 감속 비율

    public Transform pivot; //애니메이션 루프 시 되돌아갈 기준점
    public float repeatingTime = 1.0f; //루프 처리 시 지연 시간

    public ParticleSystem effect; //이펙트 재생기

    //-----private-----//
    float startSpeed = 0.0f;
	
    void Start () {
        // First call runs at once, then every repeatingTime seconds.
        InvokeRepeating("StartAgain", 0.0f, repeatingTime); //반복 실행 설정
        effect.Play();

        startSpeed = speed;
    }
	
    void Update () {
        // Multiplied every frame. A drug of 1 keeps speed constant, and 0.9 cuts it 10% per frame.
        startSpeed *= drug;
        transform.position += transform.forward * (startSpeed * Time.deltaTime);
    }

    void StartAgain()
    {
        startSpeed = speed;
        transform.position = pivot.position; //원점 이동
    }
}

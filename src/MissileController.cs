using UnityEngine;

public class MissileController : MonoBehaviour
{
    public ParticleSystem subEmitter;
    public ParticleSystem ptcSelf;

    void Start()
    {
        // 부모 파티클의 Sub Emitter를 즉시 실행하지 않고, 특정 시간 후에 실행되도록 설정
        // 이유: 파티클이 맞춰진 타겟보다 앞에서 터지는 문제 방지하기 위함
        Invoke("TriggerSubEmitter", 0.2f); // delay는 Sub Emitter가 시작될 시간
    }

    /// <summary>
    /// Runs once, 0.2 s after Start. Start runs only on the first enable.
    /// </summary>
    void TriggerSubEmitter()
    {
        subEmitter.Play();
    }
}

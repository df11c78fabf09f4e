using UnityEngine;

/// <summary>
/// Plays the crash sound and pins the object in place when a dropped object first lands.
/// </summary>
public class ScrapsSounds : MonoBehaviour
{
    public AudioClip crashSound;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Freezing all constraints stops the object bouncing or sliding after it lands.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        AudioSource source = GetComponent<AudioSource>();
        // Stopping first restarts the crash clip on every collision instead of skipping it.
        source.Stop();
        source.clip = crashSound;
        source.Play();
    }
}

/*
 * Every play method sends its clip through the one shared audioSource with PlayOneShot, so effects
 * can overlap and none of them replaces the source's clip. Awake sets the static Instance for
 * callers, and Start needs GameManager.Instance to be set already.
 */
using UnityEngine;

/// <summary>
/// Plays the sound effects, each on its own clip. The source starts enabled as settingsSounds says.
/// </summary>
public class SoundManager : MonoBehaviour {
    public static SoundManager Instance;

    public AudioSource audioSource;
    public AudioClip clipRainOfFire;
    public AudioClip clipPowerAura;
    public AudioClip clipDeathAwaits;
    public AudioClip clipFrenzyAura;
    public AudioClip clipFreeze;
    public AudioClip clipPrestige;
    public AudioClip clipReward;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Start
    void Start() {
        // This is read once at start; this script does not follow later changes to settingsSounds.
        audioSource.enabled = GameManager.Instance.settingsSounds;
    }

    public void playRainOfFire() {
        audioSource.PlayOneShot(clipRainOfFire);
    }

    public void playPowerAura() {
        audioSource.PlayOneShot(clipPowerAura);
    }

    public void playDeathAwaits() {
        audioSource.PlayOneShot(clipDeathAwaits);
    }

    public void playFrenzyAura() {
        audioSource.PlayOneShot(clipFrenzyAura);
    }

    public void playFreeze() {
        audioSource.PlayOneShot(clipFreeze);
    }

    public void playPrestige() {
        audioSource.PlayOneShot(clipPrestige);
    }

    public void playReward() {
        audioSource.PlayOneShot(clipReward);
    }
}

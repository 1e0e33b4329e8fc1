/*
 * Shows one of three screen states by toggling UI graphics. No signal is the blue image plus the
 * no-signal text, blinking when a BlinkImage is present. Live video is the RawImage alone.
 * Everything hidden is what the event manager uses while switching. Awake falls back to a
 * BlinkImage on the text image and starts in no signal. IsOn follows only PowerOn and PowerOff;
 * HideAll leaves it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TVScreenController_UI : MonoBehaviour
{
    [Header("Base Screen")]
    [SerializeField] private Image blueScreenImage;
    [SerializeField] private Image noSignalTextImage;
    [SerializeField] private BlinkImage noSignalBlink;

    [Header("Video Display")]
    [SerializeField] private RawImage videoDisplay;

    public bool IsOn { get; private set; }

    private void Awake()
    {
        if (!noSignalBlink && noSignalTextImage)
            noSignalBlink = noSignalTextImage.GetComponent<BlinkImage>();

        ShowNoSignal();
    }

    public void SetVideoTexture(Texture texture)
    {
        if (videoDisplay != null)
            videoDisplay.texture = texture;
    }

    public void PowerOn()
    {
        IsOn = true;
        ShowVideoDisplay();
    }

    public void PowerOff()
    {
        IsOn = false;
        ShowNoSignal();
    }

    public void HideAll()
    {
        if (videoDisplay) videoDisplay.enabled = false;
        if (blueScreenImage) blueScreenImage.enabled = false;

        // When a BlinkImage exists only its blinking is switched; the text image is toggled
        // directly only when there is none.
        if (noSignalBlink) noSignalBlink.SetBlinking(false);
        else if (noSignalTextImage) noSignalTextImage.enabled = false;
    }

    public void ShowNoSignal()
    {
        if (videoDisplay) videoDisplay.enabled = false;
        if (blueScreenImage) blueScreenImage.enabled = true;

        if (noSignalBlink) noSignalBlink.SetBlinking(true);
        else if (noSignalTextImage) noSignalTextImage.enabled = true;
    }

    private void ShowVideoDisplay()
    {
        if (blueScreenImage) blueScreenImage.enabled = false;

        if (noSignalBlink) noSignalBlink.SetBlinking(false);
        else if (noSignalTextImage) noSignalTextImage.enabled = false;

        if (videoDisplay) videoDisplay.enabled = true;
    }
}

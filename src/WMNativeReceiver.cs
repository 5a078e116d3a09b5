/*
 * Receives callbacks from the native side by method name, which is why the handlers are private
 * and take at most one string. Each handler turns its callback into game actions: pausing,
 * switching sound states on or off, muting music, or dispatching flow and dispatcher events.
 */
using System;
using UnityEngine;

public class WMNativeReceiver : MonoBehaviour
{
    public WMNativeReceiver()
    {
    }

    private void Awake()
    {
        // Keeps this component alive across scene loads, so callbacks still find it after a scene
        // change.
        UnityEngine.Object.DontDestroyOnLoad(this);
    }

    private void onOpenURL(string pURL)
    {
        UnityEngine.Debug.Log("[WMNativeReceiver](onOpenURL) " + pURL);
        // Only the two listed URLs open a screen. Any other URL is logged and ignored.
        switch(pURL)
        {
            case "exampleapp://iap":
                Main.dispatchFlowEvent("flow_open_transition_menu", new object[]{"departureId", string.Empty, "destinationId", "screen_iap"});
                return;
            case "exampleapp://title":
                Main.dispatchFlowEvent("flow_open_transition_menu", new object[]{"departureId", string.Empty, "destinationId", "screen_splash"});
                return;
        }
    }

    private void onInterstitialClosed()
    {
        // Undoes the interstitial pause and sound deactivation, then signals that the transition
        // is open.
        Main.unpause(new PauseCases[]{PauseCases.Interstitial});
        RalnoTec.instance.sound.activate(new SoundActiveCases[]{SoundActiveCases.Interstitial});
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_transition_opened", new object[0]));
    }

    private void onInterruptionNotification()
    {
        Debug.Log("AUDIO INTERRUPTION");
    }

    private void onMediaServicesWereResetNotification()
    {
        Debug.Log("AUDIO RESET");
    }

    /// <summary>
    /// Enabling and disabling guided access run the same steps: the game is paused, the pause
    /// screen opens and guided-access sound is deactivated.
    /// </summary>
    private void onGuidedAccessStatusDidChangeNotificationEnabled()
    {
        Main.pause(PauseCases.Interrupt);
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_open_screen_on_pause", new object[0]));
        RalnoTec.instance.sound.deactivate(SoundActiveCases.GuidedAccess);
    }

    private void onGuidedAccessStatusDidChangeNotificationDisabled()
    {
        Main.pause(PauseCases.Interrupt);
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_open_screen_on_pause", new object[0]));
        RalnoTec.instance.sound.deactivate(SoundActiveCases.GuidedAccess);
    }

    private void onPlaybackStateDidChangeNotification(string pMessage)
    {
        switch(pMessage)
        {
            // Game music is muted while device music plays and unmuted when it stops or pauses.
            // Unknown messages change nothing.
            case "playing":
                UnityEngine.Debug.Log("[NativeInterfaceReceiver] (onPLaybackStateDidChangeNotificaiton) Device music playing.");
                RalnoTec.instance.sound.setMuteMusic(true);
                return;
            case "stopped":
            case "paused":
                UnityEngine.Debug.Log("[NativeInterfaceReceiver] (onPLaybackStateDidChangeNotificaiton) Device music stopped or paused.");
                RalnoTec.instance.sound.setMuteMusic(false);
                return;
            default:
                UnityEngine.Debug.Log("[NativeInterfaceReceiver] (onPLaybackStateDidChangeNotificaiton) Invalid message.");
                return;
        }
    }

    /// <summary>
    /// An audio route change, such as a headphone change, pauses the game, opens the pause screen
    /// and deactivates sound for the Headphones case.
    /// </summary>
    private void onRouteChangeNotification()
    {
        Main.pause(PauseCases.Interrupt);
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_open_screen_on_pause", new object[0]));
        RalnoTec.instance.sound.deactivate(SoundActiveCases.Headphones);
    }

    private void onParentalSuccess()
    {
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_parental_success", new object[0]));
    }

    private void onParentalFail()
    {
        RalnoTec.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects("event_parental_fail", new object[0]));
    }
}

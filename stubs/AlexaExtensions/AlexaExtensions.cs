// STAND-IN for Alexa.Extensions, the SDK of the voice-assistant app that loads NssAlexaStateHandler
// (a host program, not rebuilt here): the state enum with the members the product names, and the
// handler interface the app calls.
using System.Threading.Tasks;

namespace Alexa.Extensions
{
    public enum AlexaState
    {
        ListeningIdle,
        ListeningBegin,
        ListeningDisabled,
        ThinkingBegin,
        SpeakingBegin,
        Quiet,
        NotificationsIncoming,
        NotificationsUnhead,
        Error
    }

    public interface IAlexaStateHandler
    {
        Task OnStateChangedAsync(AlexaState newState);
    }
}

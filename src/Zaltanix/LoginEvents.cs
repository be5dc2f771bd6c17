using Zaltanix.Messaging;

namespace zaltanix
{
    /// <summary>Sent when the player has logged in or registered.</summary>
    public class LoginOkEvent : IMessageBusEvent
    {
    }

    /// <summary>Sent when logging in or registering failed, with the call's result and error code.</summary>
    public class LoginErrorEvent : IMessageBusEvent
    {
        public int result;
        public int errorCode;

        public LoginErrorEvent(int result, int errorCode)
        {
            this.result = result;
            this.errorCode = errorCode;
        }
    }
}

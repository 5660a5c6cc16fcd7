// Stand-in for the licence server's client, wyDay.TurboActivate.TurboActivate, with the
// TrialExpiredException and StatusArgs types the program's own wrapper names. The licence server
// can't be had here, so this client always refuses: the copy is not genuine, not activated, and
// the trial can't start. Compiled into the program beside its wyDay/TurboActivate files.
using System;

namespace wyDay.TurboActivate
{
    public class TurboActivate
    {
        public TurboActivate(string versionGuid)
        {
        }

        public IsGenuineResult IsGenuine(uint daysBetweenChecks, uint graceDaysOnInetErr, bool skipOffline, bool offlineShowInetErr)
        {
            return IsGenuineResult.NotGenuine;
        }

        public bool IsActivated()
        {
            return false;
        }

        public void UseTrial(TA_Flags flags)
        {
            throw new TrialExpiredException();
        }

        public uint TrialDaysRemaining(TA_Flags useTrialFlags)
        {
            return 0;
        }
    }

    public class TrialExpiredException : TurboActivateException
    {
        public TrialExpiredException()
            : base("The trial has expired.")
        {
        }
    }

    public class StatusArgs : EventArgs
    {
    }
}

/*
 * Decides at startup whether the program may run, using the TurboActivate library.
 * SoftwareCanBeUsed first asks IsGenuine, then, for a product that is not activated, falls back to
 * ShowTrial, which starts or continues a verified trial. Refusals and trial notices come back as
 * text in the messages list for the caller to show. Each LimeLM owns one TurboActivate object,
 * made in the constructor and used by both methods.
 */
using System.Collections.Generic;
using wyDay.TurboActivate;
using evnevia.ViewModels;

namespace evnevia
{
    public class License
    {
        public class LimeLM
        {
            private readonly TurboActivate ta;

            private bool isGenuine;

            private const uint DaysBetweenChecks = 0;
            private const uint GracePeriodLength = 0;

            /// <summary>
            /// Both trial calls pass these same flags, so the remaining days are read from the
            /// trial that UseTrial starts.
            /// </summary>
            private readonly TA_Flags trialFlags = TA_Flags.TA_SYSTEM | TA_Flags.TA_VERIFIED_TRIAL; // System/VERIFIED TRIAL flags

            public LimeLM()
            {
                ta = new TurboActivate("YOUR_VERSION_GUID");
            }

            private bool ShowTrial(bool show, out string message)
            {
                if (show)
                {
                    uint daysRemaining = 0;
                    try
                    {
                        // throws a TrialExpiredException if the trial has expired
                        ta.UseTrial(trialFlags);
                        // Reached only when UseTrial did not throw; an expired trial skips this
                        // line and leaves daysRemaining at 0.
                        daysRemaining = ta.TrialDaysRemaining(trialFlags);
                    }
                    catch (TrialExpiredException)
                    {
                    }
                    catch (TurboActivateException ex)
                    {
                        message = "Failed to start the trial: " + ex.Message;

                        return false;
                    }

                    // Zero covers both an expired trial and a trial with no days left, and either
                    // case refuses use.
                    if (daysRemaining == 0)
                    {
                        message = "Your trial expires in " + daysRemaining + " days.";
                        return false;
                    }
                }

                message = "";
                return true;
            }

            public bool SoftwareCanBeUsed(out List<string> messages)
            {
                messages = new List<string>();
                try
                {

                    // An internet error counts as genuine, so a failed online check does not by
                    // itself stop the program; every other result counts as not genuine.
                    isGenuine = ta.IsGenuine(DaysBetweenChecks, GracePeriodLength, true, false) switch
                    {
                        IsGenuineResult.Genuine => true,
                        IsGenuineResult.GenuineFeaturesChanged => true,
                        IsGenuineResult.InternetError => true,
                        _ => false
                    };

                    if (!isGenuine && ta.IsActivated())
                    {
                        messages.Add("You are not activated. Please, use license manager to activate or contact us. support@software.example");
                        return false;
                    }

                }
                catch (TurboActivateException ex)
                {
                    messages.Add("Failed to check if activated: " + ex.Message);
                    return false;
                }

                // An unactivated product may still run on a trial, and the trial message is added
                // even when it is empty.
                if (!ta.IsActivated())
                {
                    bool trialActive = ShowTrial(true, out string message);
                    messages.Add(message);
                    if (trialActive)
                        return true;
                    else
                        return false;
                }
                return true;
            }
        }
    }
}

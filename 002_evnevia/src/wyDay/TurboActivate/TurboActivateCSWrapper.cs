using System;
#if TARGETS_WIN_FORMS
using System.Drawing;
#endif
using System.Windows;
using System.Runtime.CompilerServices;
using MDColor = System.Windows.Media.Color;

using TA_BOOL = System.UInt32;
#pragma warning disable 1591 // constant documentation not needed

namespace wyDay.TurboActivate
{
    public delegate void TrialCallbackHandler(object sender, StatusArgs e);

    /// <summary>
    /// Values returned by IsGenuine and IsGenuineEx
    /// </summary>
    public enum IsGenuineResult
    {
        /// <summary>
        /// Product passes both the activation status and feature list checks, meaning there were no changes.
        /// </summary>
        Genuine = 0,

        /// <summary>
        /// Product passes activation check ("is activated"), but has failed the feature check ("are the features unchanged?").
        /// </summary>
        GenuineFeaturesChanged = 1,

        /// <summary>
        /// Product fails activation check ("is not activated")
        /// </summary>
        NotGenuine = 2,

        /// <summary>
        /// Product is not genuine because it runs in a virtual machine.
        /// </summary>
        NotGenuineInVM = 3,

        /// <summary>
        /// An internet error ocurred
        /// </summary>
        InternetError = 4
    };

    /// <summary>
    /// Flags used by many methods
    /// </summary>
    [Flags]
    public enum TA_Flags : uint
    {
        TA_SYSTEM = 1,
        TA_USER = 2,
        TA_DISALLOW_VM = 4,

        /// <summary>
        /// Unverified Trial.
        /// </summary>
        TA_UNVERIFIED_TRIAL = 16,

        /// <summary>
        /// Verified Trial.
        /// </summary>
        TA_VERIFIED_TRIAL = 32
    };

    /// <summary>
    /// Passed to TrialCallback functions to tell of the status of the trial
    /// </summary>
    public enum TA_TrialStatus : uint
    {
        /// <summary>
        /// Normal expiration date trial has expired.
        /// </summary>
        TA_CB_EXPIRED = 0,

        /// <summary>
        /// Fraud detected the trial is invalid.
        /// </summary>
        TA_CB_EXPIRED_FRAUD
    }

    /// <summary>
    /// Flags passed to HasExpired
    /// </summary>
    [Flags]
    public enum TA_DateCheckFlags : uint
    {
        TA_HAS_NOT_EXPIRED = 1
    };
}

#pragma warning restore 1591

/*
 * Checks whether licensing passes, maps license statuses to numeric states and throws
 * UnauthorizedAccessException for failing states. Validate first asks LicenseEnvironment.b().
 * Otherwise it fetches a license through LicenseManager, with LicenseCodes assigned to
 * LicenseManager.q_, and stores the resulting state in cachedState. States 1 to 3 fail, 4 passes
 * and 5 carries a day count. A state s selects LicenseMessages[s - 1].
 */
using System;
using C1.Util.Licensing;

#pragma warning disable 1591

internal static class LicenseValidator
{
    internal static string LicenseCodeBuffer;
    private static bool trialNoticeShown;

    /// <summary>
    /// Built lazily on the first read as one comma-separated list. Assigning null through the
    /// setter makes the next read rebuild it.
    /// </summary>
    static internal string LicenseCodes
    {
        get
        {
            if (LicenseValidator.LicenseCodeBuffer == null)
            {
                LicenseValidator.LicenseCodeBuffer = "";
                LicenseValidator.LicenseCodeBuffer += "SE,DS";
                LicenseValidator.LicenseCodeBuffer += ",SU,WD";
                LicenseValidator.LicenseCodeBuffer += ",S6,S8,BZ,AJ,AH,WU,XI,XA,XE";
            }
            return LicenseValidator.LicenseCodeBuffer;
        }
        set { LicenseValidator.LicenseCodeBuffer = value; }
    }

    /// <summary>
    /// When GetLicense returns null, state stays 0, so the final check calls GetMessage(-1); the
    /// index resets to 0 and the first message is thrown. Example: status e with p.ce() returning
    /// 12 gives state 5 and message index 4, formatted with 12.
    /// </summary>
    static internal void Validate()
    {
        if (LicenseValidator.validated)
            return;

        int? days = null;
        int state = 0;

        if (LicenseValidator.UseRuntimeCheck())
        {
            LicenseHolder<LicenseInfo> runtime = LicenseValidator.LoadLicense();
            LicenseStatus runtimeStatus = runtime.n;
            if (runtimeStatus != LicenseStatus.c && runtimeStatus == LicenseStatus.e)
            {
                days = runtime.ce();
                if (runtimeStatus == default(LicenseStatus) || runtimeStatus == LicenseStatus.b)
                    state = 1;
                else if (runtimeStatus == LicenseStatus.d)
                    state = 2;
                else
                    state = 3;

                string msg = LicenseValidator.GetMessage(runtimeStatus == default(LicenseStatus) ? 0 : state - 1, days);
                LicenseValidator.Notify(msg, () => { throw new UnauthorizedAccessException(msg); });
            }
        }

        // A cached 4 skips the lookup entirely; any other cached value, including the initial
        // int.MinValue, leads to a fresh check on every call.
        if (LicenseValidator.cachedState != 4)
        {
            if (LicenseEnvironment.b())
            {
                // validated is set only here, so the early return at the top applies only after
                // LicenseEnvironment.b() has returned true.
                LicenseValidator.validated = true;
                LicenseValidator.cachedState = state = 4;
            }
            else
            {
                LicenseHolder<LicenseInfo> p = LicenseValidator.GetLicense();

                if (p != null)
                {
                    LicenseStatus status = p.n;
                    if (status == LicenseStatus.c)
                        state = 4;
                    else if (state < 4 && status == LicenseStatus.e)
                    {
                        state = 5;
                        days = p.ce();
                    }
                    else if (status == default(LicenseStatus) || status == LicenseStatus.b)
                        state = 1;
                    else if (status == LicenseStatus.d)
                        state = 2;
                    else
                        state = 3;

                    LicenseValidator.cachedState = state;
                }
            }
        }
        else
            state = LicenseValidator.cachedState;

        // Every state outside 4..5, including 0, goes here; Notify runs the lambda, which throws
        // with the selected message.
        if (state < 4 || state > 5)
        {
            string message = LicenseValidator.GetMessage(state - 1, days);
            LicenseValidator.Notify(message, () => { throw new UnauthorizedAccessException(message); });
            return;
        }

        // trialNoticeShown limits this notice to one per process; Notify gets no action here, so
        // nothing is thrown.
        if (state == 5 && !LicenseValidator.trialNoticeShown)
        {
            LicenseValidator.trialNoticeShown = true;
            LicenseValidator.Notify(LicenseValidator.GetMessage(state - 1, days), null);
        }
    }

    /// <summary>
    /// The text is formatted only when it contains "{0}", so for other messages days is ignored; a
    /// null days formats as an empty string.
    /// </summary>
    private static string GetMessage(int index, int? days)
    {
        string[] messages = LicenseValidator.LicenseMessages;
        if (index < 0 || index > messages.Length)
            index = 0;

        string c = messages[index];
        if (c.IndexOf("{0}") > -1)
        {
            c = string.Format(c, days);
        }

        return c;
    }

    private static void Notify(string message, Action action = null)
    {
        if (action != null)
            action();
    }

    private static LicenseHolder<LicenseInfo> GetLicense()
    {
        LicenseManager.q_ = LicenseValidator.LicenseCodes;
        return LicenseManager.i(LicenseValidator.licenseInfo);
    }

    /// <summary>
    /// Tries LicenseManager.g() first, and uses LicenseManager.c with licenseInfo when that returns
    /// null; the out values from cf are not read afterwards.
    /// </summary>
    private static LicenseHolder<LicenseInfo> LoadLicense()
    {
        LicenseManager.q_ = LicenseValidator.LicenseCodes;

        LicenseHolder<LicenseInfo> result = LicenseManager.g();

        if (result != null)
        {
            LicenseStatus mode;
            string msg;
            result.cf(out mode, out msg);
        }
        else
            result = LicenseManager.c(LicenseValidator.licenseInfo, false);
        return result;
    }

    private static bool UseRuntimeCheck()
    {
        return false;
    }

    /// <summary>
    /// Order matters: entry i is shown for state i + 1, so inserting an entry shifts every mapping.
    /// </summary>
    internal static string[] LicenseMessages = new[] {
        "The VelteNor license key is invalid or missing.",
        "The VelteNor license key has expired. Please rebuild the app with a new key.",
        "Your VelteNor trial license has expired.",
        "Your VelteNor license is valid.",
        "This app was built using an evaluation copy of VelteNor license. You have {0} days remaining."
    };

    static readonly LicenseInfo licenseInfo = new TrialLicenseProvider();

    static bool validated = false;
    /// <summary>
    /// int.MinValue marks a value that no assignment in Validate produces, since those are 0
    /// through 5, so the first call never takes the cached branch.
    /// </summary>
    static int cachedState = int.MinValue;
}
#pragma warning restore 1591

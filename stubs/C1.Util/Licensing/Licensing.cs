// Stand-in for the outside library's C1.Util.Licensing: the licence look-up. It ALWAYS refuses: no environment is licensed and no look-up finds a key.
using System;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Outcome of a licence look-up. The caller (LicenseValidator) reads: a (default) and b = invalid or missing,
    /// c = valid, d = expired, e = trial, f = trial expired.
    /// </summary>
    public enum LicenseStatus
    {
        a,
        b,
        c,
        d,
        e,
        f,
    }

    /// <summary>Describes the product whose licence is looked up.</summary>
    public class LicenseInfo
    {
        /// <summary>The version of the product build.</summary>
        public Version l
        {
            get { return typeof(LicenseInfo).Assembly.GetName().Version; }
        }
    }

    /// <summary>The product description used for the look-up.</summary>
    public class TrialLicenseProvider : LicenseInfo
    {
    }

    /// <summary>The result of a look-up: its status <see cref="n"/> and, for trials, the days left.</summary>
    public class LicenseHolder<T> where T : LicenseInfo
    {
        internal LicenseHolder(T info, LicenseStatus status, string message)
        {
            Info = info;
            n = status;
            Message = message;
        }

        /// <summary>The product the look-up was made for.</summary>
        public T Info { get; private set; }

        /// <summary>The status of the licence.</summary>
        public LicenseStatus n;

        /// <summary>Why the status is what it is.</summary>
        public string Message { get; private set; }

        /// <summary>Days left of a trial; the stand-in never grants a trial, so there are none.</summary>
        public int? ce()
        {
            return null;
        }

        /// <summary>Gives the status and its message.</summary>
        public void cf(out LicenseStatus status, out string message)
        {
            status = n;
            message = Message;
        }
    }

    /// <summary>The product description used for the design-time look-up.</summary>
    public class dh : LicenseInfo
    {
    }

    /// <summary>A design-time licence: a look-up result that also names the product version the key targets (<see cref="q"/>).</summary>
    public class em<T> : LicenseHolder<T> where T : LicenseInfo
    {
        internal em(T product, LicenseStatus status, string message) : base(product, status, message)
        {
        }

        /// <summary>The product version the key was issued for (e.g. "v2024.1"); none without a key.</summary>
        public string q;

        /// <summary>The product looked up.</summary>
        public T Product
        {
            get { return Info; }
        }
    }

    /// <summary>Design-time licence look-up. The stand-in has no keys: the licence is always "invalid or missing".</summary>
    public static class eq<T> where T : LicenseInfo, new()
    {
        public static em<T> DesignTimeLicense
        {
            get { return new em<T>(new T(), LicenseStatus.a, LicenseManager.NoKey); }
        }
    }

    /// <summary>The run-time environment.</summary>
    public static class LicenseEnvironment
    {
        /// <summary>Whether the environment itself is licensed (a design-time host): never, here.</summary>
        public static bool b()
        {
            return false;
        }
    }

    /// <summary>Looks licences up. The stand-in has no keys: every look-up answers "invalid or missing".</summary>
    public static class LicenseManager
    {
        /// <summary>The product codes a key would have to carry; set by the caller before a look-up.</summary>
        public static string q_;

        internal const string NoKey = "No license key is available to this build.";

        /// <summary>Looks the licence up for <paramref name="info"/>.</summary>
        public static LicenseHolder<LicenseInfo> i(LicenseInfo info)
        {
            return new LicenseHolder<LicenseInfo>(info, LicenseStatus.a, NoKey);
        }

        /// <summary>The licence embedded in the running application: none.</summary>
        public static LicenseHolder<LicenseInfo> g()
        {
            return null;
        }

        /// <summary>Looks the licence up for <paramref name="info"/>, optionally showing UI (never shown here).</summary>
        public static LicenseHolder<LicenseInfo> c(LicenseInfo info, bool showUI)
        {
            return new LicenseHolder<LicenseInfo>(info, LicenseStatus.a, NoKey);
        }
    }
}

// Stand-in for Stan's Assets Android Native licence check (AN_LicenseManager and its result): there is no store
// licence service here, so every request is answered at once with a refusal. No setting, key or date changes that.
using System;
using SA.Common.Pattern;

public enum AN_LicenseStatusCode { OK, RETRY, NOT_LICENSED }

public class AN_LicenseRequestResult
{
    internal AN_LicenseRequestResult(AN_LicenseStatusCode status) { Status = status; }

    public AN_LicenseStatusCode Status { get; private set; }

    public override string ToString() { return Status.ToString(); }
}

public class AN_LicenseManager : Singleton<AN_LicenseManager>
{
    public static event Action<AN_LicenseRequestResult> OnLicenseRequestResult;

    public void StartLicenseRequest()
    {
        if (OnLicenseRequestResult != null) OnLicenseRequestResult(new AN_LicenseRequestResult(AN_LicenseStatusCode.NOT_LICENSED));
    }
}

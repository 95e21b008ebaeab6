/*
 * Source of device info, user and API key strings, passed to ServiceBase constructors.
 */
using System;

namespace ObnoRo.Common
{
    public interface IContextInfoProvider
    {
        String GetDeviceInfo();
        String GetUser();
        String GetApiKey();
    }
}

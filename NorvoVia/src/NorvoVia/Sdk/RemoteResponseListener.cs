using System;
using NorvoVia.Sdk.Model;


namespace NorvoVia.Sdk
{
    public interface RemoteResponseListener
    {
        /// <summary>
        /// Carries the originating NorvoViaListener so the reply can be routed back to it.
        /// </summary>
        void onRemoteResponse(NorvoViaListener norvoViaListener, int commandId, int success, String response);
    }
}

/*
 * Callback contract that delivers a socket reply, the originating listener, and its decoded TLV
 * list.
 */
using System;
using System.Collections.Generic;
using NorvoVia.Sdk.Model;


namespace NorvoVia.Sdk
{
    public interface SocketResponseListener
    {
        void onSocketResponse(NorvoViaListener norvoViaListener, int transId, int success, String response, List<Tlv> tlvs);
     
    }
}

/*
 * Callback contract that receives a command code, success flag and response text.
 */
using System;
using NorvoVia.Sdk.Model;

namespace NorvoVia.Sdk
{
    public interface NorvoViaListener
    {
        void onNorvoViaResponse(int command, int success, String response);
    }
}

/*
 * Opens an authentication page at a URL and polls a supplied callback for tokens, keeping the last
 * result.
 */
using System;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    interface IJeSignExpertAuthenticationFormProvider
    {
        BusinessResult<AuthenticationInformations> LastPollingResult { get; }

        void Open(string url);
        void StartTokenAvailabilityPolling(Func<BusinessResult<AuthenticationInformations>> poll);
    }
}

/*
 * Public exception for signature problems, such as an expected signer missing from the signers;
 * optionally wraps a cause.
 */
using System;

namespace Limilabs.Mail {
    [Serializable]
    public class SignatureException : Exception {

        public SignatureException (string message) :
            base(message) {
        }

        public SignatureException (string message, Exception innerException) :
            base(message, innerException) {
        }
    }
}

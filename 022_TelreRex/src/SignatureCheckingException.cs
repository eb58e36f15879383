/*
 * Signals a failed signature check; it carries no message or data of its own.
 */
using System;

namespace TelreRex
{
    public class SignatureCheckingException : Exception
    {
        public SignatureCheckingException()
        {
        }
    }
}

/*
 * Exception that carries only a message and adds no data of its own.
 */
namespace JWT
{
    using System;

    public class SignatureVerificationException : Exception
    {
        public SignatureVerificationException(string message) : base(message)
        {
        }
    }
}

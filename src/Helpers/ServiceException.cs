/*
 * Exception type that carries only a message, passed to the base Exception.
 */
using System;

namespace EvnoTor.Routes.Mobile.Helpers
{
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }
    }
}

/*
 * Exception recording which command failed and the response status it received; both values are
 * set only by the constructor.
 */
using System;

namespace Networking
{
    public class CommandResponseException : Exception
    {
        public CommandResponseException(CommandsCodes commandCode, ResponseStatus code)
        {
            this.CommandCode = commandCode;
            this.ResponseStatus = code;
        }

        public CommandsCodes CommandCode { get; private set; }

        public ResponseStatus ResponseStatus { get; private set; }
    }
}

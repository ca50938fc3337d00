/*
 * Message-only exception that SaveUserSettings throws when FilePath names no existing directory.
 */
using System;

namespace PrivaTix.Common.Configs
{
    public class PathNotValidException : Exception
    {
        public PathNotValidException(string message) : base(message) { }
    }
}

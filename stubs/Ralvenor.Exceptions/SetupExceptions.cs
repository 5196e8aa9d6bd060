// Stand-in for the maker's library Ralvenor.Exceptions (not available): the exceptions of setup.exe.
using Ralvenor.Localization;

namespace Ralvenor.Exceptions.Setup
{
    /// <summary>
    /// The message is the localized string "Message" of the exception's class, formatted with the
    /// exception's arguments.
    /// </summary>
    public abstract class LocalizedSetupException : Exception
    {
        private readonly object[] _arguments;

        protected LocalizedSetupException(params object[] arguments)
        {
            _arguments = arguments;
        }

        public override string Message => string.Format(Localizer.Instance.GetValue(this, GetType().Name, "Message"), _arguments);
    }

    public class SetupFileNotFoundSetupException : LocalizedSetupException
    {
        public SetupFileNotFoundSetupException(string fileName) : base(fileName)
        {
        }
    }

    public class ErrorOnStartException : LocalizedSetupException
    {
        public ErrorOnStartException(string fileName) : base(fileName)
        {
        }
    }

    public class ArchiveNotFoundException : LocalizedSetupException
    {
    }
}

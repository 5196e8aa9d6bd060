using System.Collections.Generic;
using System.Linq;
using MileRex.Model.Shared.Helpers;

namespace Setup
{
    /// <summary>
    /// Parses NAME=VALUE switches into a case-insensitive map; a later duplicate switch overwrites
    /// the earlier one.
    /// </summary>
    class Command
    {
        /// <summary>
        /// Имя аргумента для установки события окончания запуска
        /// </summary>
        public const string ArgumentNameStartedEvent = "/STARTEDEVENT";
        /// <summary>
        /// Имя аргумента для выбора языка
        /// </summary>
        public const string ArgumentNameLanguage = "/LANGUAGE";
        /// <summary>
        /// Имя аргумента для установки пути по умолчанию
        /// </summary>
        public const string ArgumentNameStartup = "/STARTUP";
        /// <summary>
        /// Имя аргумента для установки пути к продолжению по умолчанию
        /// </summary>
        public const string ArgumentNameStartupCont = "/STARTUP_CONT";
        /// <summary>
        /// Имя аргумента для установки уровня прав выполнения программы
        /// </summary>
        public const string ArgumentNameAsInvoker = "/ASINVOKER";
        /// <summary>
        /// Указатель продуктового обновления
        /// </summary>
        public const string ArgumentNameCheck = "/CHECK";
        /// <summary>
        /// Имя аргумента для установки пути извлечения
        /// </summary>
        public const string ArgumentNameUnpackTarget = "/UNPACK_TARGET";
        /// <summary>
        /// Не проверять зависимости
        /// </summary>
        public const string ArgumentNameNCheckPreReq = "/NCHECKPREREQ";
        /// <summary>
        /// Удалять дистрибутив после завершения установки
        /// </summary>
        public const string ArgumentNameDelSource = "/DELSOURCE";

        /// <summary>
        /// OrdinalIgnoreCase lets "/check" and "/CHECK" match the same key.
        /// </summary>
        private readonly Dictionary<string, string> _arguments = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        public Command(string[] args)
        {
            for(int i=0;i<args.Length;i++)
            {
                // A null argument becomes an empty name, so it is stored under the "" key.
                ParseArg(args[i] ?? string.Empty, out string name, out string value);
                _arguments[name] = value;
            }
        }

        /// <summary>
        /// Количество аргументов
        /// </summary>
        public int ArgCount
        {
            get
            {
                return _arguments.Count;
            }
        }
        /// <summary>
        /// Position follows dictionary enumeration order; an index out of range yields an empty
        /// pair instead of throwing.
        /// </summary>
        public KeyValuePair<string, string> GetArgumentByNum(int num)
        {
            int i = 0;
            foreach (var item in _arguments)
            {
                if (i++ == num)
                {
                    return item;
                }
            }
            return new KeyValuePair<string, string>(string.Empty, string.Empty);
        }

        /// <summary>
        /// Only the text up to the second '=' is kept: "/A=x=y" gives name "/A" and value "x".
        /// Quotes are trimmed only at the ends.
        /// </summary>
        public void ParseArg(string arg, out string name, out string value)
        {
            string[] par = arg.Split('=');
            name = par[0].Trim('"');
            value = (par.Length > 1 ? par[1] : string.Empty).Trim('"');
        }
        public string GetArgValue(string name)
        {
            if (ArgExists(name))
                return _arguments[name];
            return string.Empty;
        }

        /// <summary>
        /// An empty value counts as on, so a bare switch such as "/X" is on; matching of "ON" is
        /// case-sensitive.
        /// </summary>
        public bool CheckIsOn(string value)
        {
            return string.IsNullOrEmpty(value) || string.Equals(value, "ON") || string.Equals(value, "1");
        }
        public bool ArgExists(string name)
        {
            return _arguments.ContainsKey(name);
        }

        /// <summary>
        /// Rebuilds the argument string for the engine without /STARTEDEVENT in any case and re-quotes
        /// non-empty values, e.g. /LANGUAGE="ru".
        /// </summary>
        public string GetArgString()
        {
            return string.Join(" ", _arguments.Where((m) => !string.Equals(m.Key, ArgumentNameStartedEvent, System.StringComparison.OrdinalIgnoreCase)).Select((m) => string.IsNullOrEmpty(m.Value) ? m.Key : m.Key + "=\"" + m.Value + "\""));
        }
    }
}

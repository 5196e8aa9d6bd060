/*
 * Shows error text in a Win32 message box under a localized setup title, logging it first when a
 * logger was given.
 */
using System;
using NLog;
using Ralvenor.Localization;
using MileRex.Model.Shared.WinApi;
using Ralvenor.Exceptions.Setup;

namespace Setup
{
    internal class MsgBoxHelper
    {
        Logger _logger;
        
        public MsgBoxHelper(Logger logger)
        {
            _logger = logger;
        }
        public void ShowErrorMessageBoxEx(Exception e)
        {
            _logger?.Error(e);
            ShowErrorMessageBox(e.Message, false);
        }
        public void ShowErrorMessageBox(string message)
        {
            _logger?.Error(message);
            ShowErrorMessageBox(message, false);
        }
        /// <summary>
        /// Both public methods log before calling with writeLog false, so each message is logged
        /// once; a null logger only skips logging.
        /// </summary>
        private void ShowErrorMessageBox(string message, bool writeLog)
        {
            if (writeLog)
                _logger?.Error(message);

            User32.MessageBox(IntPtr.Zero, message, Localizer.Instance.GetValue(this, "MsgBoxHelper", "SetupProgramHeader"), 0);
        }
    }
}

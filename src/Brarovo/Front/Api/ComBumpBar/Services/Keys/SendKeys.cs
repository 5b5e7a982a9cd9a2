/*
 * Injects one configured key string as keyboard input. InputSerializer parses each string into
 * SendInput structures once, and the result is cached under gate; a parse error is logged and
 * nothing is sent. The whole array goes to WinApi.SendInput in one call, and a short count is
 * logged with the last Win32 error.
 */
using Brarovo.Front.Api.ComBumpBar.Serializer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Brarovo.Front.Api.ComBumpBar.Services.Keys
{
    static class SendKeys
    {
        public static void SendKey(string value)
        {
            WinApi.SendInputStruct[] inputs;

            try
            {
                lock (gate)
                {
                    if (!cache.TryGetValue(value, out inputs))
                    {
                        // ToArray enumerates the whole sequence inside the try, so errors raised
                        // during enumeration are caught; failed strings are not cached and are
                        // parsed again next time.
                        inputs = InputSerializer.Deserialize(value).ToArray();
                        cache.Add(value, inputs);
                    }
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Warn($"Failed to parse data: {ex.Message}");
                return;
            }

            var sent = WinApi.SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(WinApi.SendInputStruct)));

            if (sent == inputs.Length)
            {
                PluginContext.Log.Info($"SendInput: \"{value}\"");
            }
            else
            {
                PluginContext.Log.Warn($"SendInput: \"{value}\" failed with error: {Marshal.GetLastWin32Error()} " +
                    $"({WinApi.GetLastErrorMessage()}). Total {sent}/{inputs.Length} inputs sent");
            }
        }

        private static readonly object gate = new object();

        private static Dictionary<string, WinApi.SendInputStruct[]> cache
            = new Dictionary<string, WinApi.SendInputStruct[]>();
    }
}

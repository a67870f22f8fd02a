/*
 * Computes a four-digit support code from a client code and a date. Client codes of at most four
 * characters use a 16-bit arithmetic path, and longer ones a 32-bit path. Random client codes are
 * generated sized for each path. It also reads a DWORD registry value under HKLM, trying the
 * 64-bit view before the 32-bit one, to tell whether the machine holds a set mode number.
 */
using System;
using System.Globalization;

namespace Lanlavik.Progiciel.Data
{
    /// <summary>
    /// Cette classe fournit des fonctions de création du code SAV.
    /// </summary>
    public static class SavCodeBuilder
    {
        private const String ToolsRegistryKeyName = @"SOFTWARE\Lanlavik\Tools\IMW";
        private const String ToolsRegistryModeKeyValue = "Mode";
        private const Int32 ToolsRegistryModeNumber = 52528710;

        /// <summary>
        /// Génère le code SAV
        /// </summary>
        public static Int32 GetSavCode(Int32 codeClient, DateTime date)
        {
            // The length of the invariant string decides: 1234 gives four characters and the
            // 16-bit path, 123456 gives six and the 2020 path; a minus sign counts as a character.
            if (codeClient.ToString((IFormatProvider)CultureInfo.InvariantCulture).Length <= 4)
            {
                return GetInternalSavCode(codeClient, date);
            }
            else
            {
                return GetSavCode2020(codeClient, date);
            }
        }

        private static Int32 GetInternalSavCode(Int32 codeClient, DateTime date)
        {
            // Example with codeClient 1234 and 10 days: 1234 % 14 is 2, so the factor is 5; 10 ×
            // 1234 × 5 = 61700, which the Int16 cast turns into −3836; adding 8 gives −3828, and
            // its absolute value modulo 10000 is 3828.
            int savCode = (Int16)(GetNbDaysTo(date) * codeClient * (((Int16)codeClient % 14) + 3));

            savCode = (Int16)((Math.Abs(savCode + 8)) % 10000);
            return savCode;
        }

        /// <summary>
        /// Géneration du code SAV pour le nouveau client code
        /// </summary>
        public static Int32 GetSavCode2020(Int32 codeClient, DateTime date)
        {
            // The same formula without the 16-bit casts. Example with codeClient 123456 and 10
            // days: 123456 % 14 is 4, the factor is 7, the product is 8641920, plus 8 gives
            // 8641928, and modulo 10000 gives 1928.
            Int32 savCode = GetNbDaysTo(date) * codeClient * ((codeClient % 14) + 3);
            savCode = (Math.Abs(savCode + 8)) % 10000;
            return savCode;
        }

        private static Int32 GetNbDaysTo(DateTime date)
        {
            // Counts whole days since 31 December 1900: 10 January 1901 gives 10, and earlier
            // dates give negative counts.
            return (date - new DateTime(1900, 12, 31)).Days;
        }

        /// <summary>
        /// Permet de générer un codeClient non reconnu par la version 10 du code SAV
        /// Le client code est sur 4 chiffres entre 1000 et 9999
        /// </summary>
        public static Int32 GenerateClientCode()
        {
            Random random = new Random();
            // The upper bound is exclusive, so results run from 1000 to 9999 and always take the
            // four-character path.
            return random.Next(1000, 10000);
        }

        /// <summary>
        /// Génere le codeClient en 2020
        /// </summary>
        public static Int32 GenerateClientCode2020()
        {
            Random random = new Random();
            // Six-digit results from 100000 to 999999, which always take the 2020 path.
            return random.Next(100000, 1000000);
        }

        /// <summary>
        /// Permet de déterminer si le poste réalisant le SAV est un poste de Labo Lanlavik.
        /// </summary>
        private static Boolean IsEmployeeMachine(Microsoft.Win32.RegistryView view, out Boolean isEmployeeMachine)
        {
            Boolean isValueInRegistry = false;
            isEmployeeMachine = false;

            try
            {
                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, view))
                {
                    if (rk != null)
                    {
                        using (Microsoft.Win32.RegistryKey rk2 = rk.OpenSubKey(ToolsRegistryKeyName))
                        {
                            if (rk2 != null)
                            {
                                // GetValueKind throws IOException when the value is absent; the
                                // catch below turns that into a false return.
                                var rvk = rk2.GetValueKind(ToolsRegistryModeKeyValue);

                                if (rvk == Microsoft.Win32.RegistryValueKind.DWord)
                                {
                                    isValueInRegistry = true;
                                    Int32 mode = (Int32)rk2.GetValue(ToolsRegistryModeKeyValue);
                                    if (mode == ToolsRegistryModeNumber)
                                    {
                                        isEmployeeMachine = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.IO.IOException) { }
            catch (UnauthorizedAccessException) { }
            catch (System.Security.SecurityException) { }

            // The return value tells whether a DWORD value was found, not whether it matched; the
            // match is reported through the out parameter.
            return isValueInRegistry;
        }

        internal static Boolean IsEmployeeMachine()
        {
            Boolean isEmployeeMachine = false;

            // The 32-bit view is read only when the 64-bit view holds no DWORD value; a value
            // present in the 64-bit view decides alone, even when it does not match.
            if (!IsEmployeeMachine(Microsoft.Win32.RegistryView.Registry64, out isEmployeeMachine))
            {
                if (!IsEmployeeMachine(Microsoft.Win32.RegistryView.Registry32, out isEmployeeMachine))
                {
                    return false;
                }
            }

            return isEmployeeMachine;
        }
    }
}

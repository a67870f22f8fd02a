/*
 * Checks a password against length and character-class rules, collecting every failure into one
 * BusinessResult, and generates random passwords built to meet those rules. CheckPasswordValue
 * reports at most one length error but tests each character class on its own, so one value can
 * yield several errors. GeneratePasswordValue fills most positions from a resource-provided
 * character set and puts an upper-case letter, a digit and a special character in the last three
 * positions. Without a caller-supplied Random it uses the nested CryptoRandom, which feeds
 * Random's methods from a cryptographic source.
 */
using System.Text.RegularExpressions;
using Lanlavik;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Progiciel.Data;
using System.Security.Cryptography;
using System.Text;
using System;

namespace Lanlavik.Progiciel.Authentication
{
	/// <summary>
	/// haelper for password strenght validation.
	/// </summary>
	internal static class PasswordRulesHelper
	{
		/// <summary>
		/// Vlue for Password minimun lenght.
		/// </summary>
		internal const int passwordMinLenght = 12;
		/// <summary>
		/// Vlue for Password maximum lenght.
		/// </summary>
		internal const int passwordMaxLenght = 30;

		/// <summary>
		/// Validates the password strengthness with current ruules..
		/// </summary>
		/// <remarks>Uses resources "Startup.Errors.EmptyPassword","Startup.Errors.PasswordTooShort","Startup.Errors.PasswordTooLong","Startup.Errors.PasswordUpperCaseRequired","Startup.Errors.PasswordLowerCaseRequired"
		/// ,"Startup.Errors.PasswordDigitRequired","Startup.Errors.PasswordSpecialCharRequired" from module Startup </remarks>
		/// <param name="value">password to check.</param>
		/// <returns>BusinessResult with all errors.</returns>
		public static BusinessResult CheckPasswordValue(string value)
		{
			Requires.NotNull(value, nameof(value));

			BusinessResult result = new BusinessResult();
			// Length rules are exclusive: a value is reported as empty, too short (under 12) or
			// too long (over 30), never more than one of these, and 12 to 30 characters gives no
			// length error.
			if (string.IsNullOrEmpty(value))
			{
				result.AddError(FrameworkBusinessErrorKinds.DomainRef.EmptyPassword, ResourceTypes.Domain, "Startup.Errors.EmptyPassword");
			}
			else if (value.Length < passwordMinLenght)
			{
				result.AddError(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, ResourceTypes.Domain, "Startup.Errors.PasswordTooShort", passwordMinLenght);
			}
			else if (value.Length > passwordMaxLenght)
			{
				result.AddError(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, ResourceTypes.Domain, "Startup.Errors.PasswordTooLong", passwordMaxLenght);
			}

			// Character-class checks run for any non-empty value whatever its length, so "abc"
			// gets PasswordTooShort plus the upper-case, digit and special-character errors, four
			// in all, while an empty value gets only EmptyPassword.
			if (!string.IsNullOrEmpty(value))
			{
				if (!Regex.IsMatch(value, "[A-Z]"))
				{
					result.AddError(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, ResourceTypes.Domain, "Startup.Errors.PasswordUpperCaseRequired");
				}
				if (!Regex.IsMatch(value, "[a-z]"))
				{
					result.AddError(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, ResourceTypes.Domain, "Startup.Errors.PasswordLowerCaseRequired");
				}
				if (!Regex.IsMatch(value, "[0-9]"))
				{
					result.AddError(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, ResourceTypes.Domain, "Startup.Errors.PasswordDigitRequired");
				}
				// Anything that is not an ASCII letter or digit counts as special here, including
				// spaces and accented letters.
				if (!Regex.IsMatch(value, "[^a-zA-Z0-9]"))
				{
					result.AddError(FrameworkBusinessErrorKinds.DomainRef.InvalidPassword, ResourceTypes.Domain, "Startup.Errors.PasswordSpecialCharRequired");
				}
			}
			return result;
		}

		/// <summary>
		/// Generates a password value that complies with all PasswordRulesHelper rules.
		/// </summary>
		/// <param name="length">Must be between passwordMinLenght and passwordMaxLenght. Default value is passwordMinLenght / 12.</param>
		/// <param name="randomizer">Random generator.</param>
		public static string GeneratePasswordValue(int length = passwordMinLenght, System.Random randomizer = null)
		{
			// Lengths under the minimum are raised to 12 rather than rejected, so only a length
			// above 30 can reach the throw below.
			if (length < passwordMinLenght)
			{
				length = passwordMinLenght;
			}
			if (length < passwordMinLenght || length > passwordMaxLenght)
			{
				throw new ArgumentException("", nameof(length));
			}

			randomizer = randomizer ?? new CryptoRandom();

			// Ordinary positions draw from this resource string, so which character classes they
			// add depends on its content.
			string allowedCharactersForGeneration = FrameworkResources.Instance.GetString("ValidationRules.PasswordGenerationAllowedCharacters");
			char[] generatedPasswordChars = new char[length];
			string specialCharToPick = "!$+?&-";
			bool isNumberSet = false;
			bool isSpecialCharSet = false;
			bool isUpperCaseSet = false;
			for (int i = 0; i < length; i++)
			{
				// The last three positions are reserved: with length 12, index 9 gets an
				// upper-case letter, 10 a digit and 11 one of !$+?&-, while indexes 0 to 8 come
				// from the allowed set.
				if (i == (length - 3) && !isUpperCaseSet)
				{
					// Next excludes its upper bound, so character codes 65 to 89 are drawn.
					generatedPasswordChars[i] = Convert.ToChar(randomizer.Next(65, 90));
					isUpperCaseSet = true;
				}
				else if (i == (length - 2) && !isNumberSet)
				{
					// Same exclusive bound: character codes 49 to 56 are drawn.
					generatedPasswordChars[i] = Convert.ToChar(randomizer.Next(49, 57));
					isNumberSet = true;
				}
				else if (i == (length - 1) && !isSpecialCharSet)
				{
					// Next(0, Length) gives an index from 0 to 5, always inside specialCharToPick.
					int id = randomizer.Next(0, specialCharToPick.Length);
					generatedPasswordChars[i] = specialCharToPick[id];
					isSpecialCharSet = true;
				}
				else
				{
					// random pos en text allowed characters
					int chosenPos = randomizer.Next(0, allowedCharactersForGeneration.Length);
					generatedPasswordChars[i] = allowedCharactersForGeneration[chosenPos];
				}
			}
			return new string(generatedPasswordChars);
		}

		/// <summary>
		/// Random generator backed by a cryptographic source.
		/// </summary>
		private sealed class CryptoRandom : Random
		{
			private readonly RandomNumberGenerator _generator = RandomNumberGenerator.Create();

			/// <summary>
			/// Random's methods such as Next(int, int) take their values from Sample, so overriding
			/// it routes them through the cryptographic generator. Shifting 64 random bits right by
			/// 11 leaves 53 bits, the precision of a double, and dividing by 2^53 gives a value
			/// from 0 up to but not including 1.
			/// </summary>
			protected override double Sample()
			{
				byte[] buffer = new byte[8];
				_generator.GetBytes(buffer);
				return (BitConverter.ToUInt64(buffer, 0) >> 11) / (double)(1UL << 53);
			}
		}
	}
}

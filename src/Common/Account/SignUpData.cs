/*
 * Reads the trimmed form fields once, at construction, then checks those copies against rules and
 * marks each field with its error or its default message.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Common.Account
{
    /// <summary>
    /// The fields of a sign-up or password reset. IsValid shows each fault under its field, and
    /// nothing is sent while one remains.
    /// </summary>
    public class SignUpData
    {
        private const int minPasswordLength = 6;

        public readonly string email, nick, password, birthDate;
        private readonly ResetPasswordFields fields;

        /// <summary>
        /// Only this constructor reads the nick; the reset constructor leaves it null, so
        /// IsValid(nick) would always fail there.
        /// </summary>
        public SignUpData(SignUpWindow window) : this(window.resetPasswordFields) => nick = window.nick.Text.Trim();

        public SignUpData(ResetPasswordFields fields)
        {
            this.fields = fields;
            email = fields.email.Text.Trim();
            // The password is not trimmed, so spaces count toward its length and must match the
            // confirmation.
            password = fields.password.Text;
            birthDate = fields.birthDate.Text.Trim();
        }

        public bool IsValid(InputFieldHolder nick) => Check(nick, !string.IsNullOrEmpty(this.nick), "Enter a nick") & IsValid();

        public bool IsValid()
        {
            return Check(fields.email, Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"), "Enter a valid email")
                & Check(fields.password, password.Length >= minPasswordLength, $"Use at least {minPasswordLength} characters")
                & Check(fields.confirmPassword, fields.confirmPassword.Text == password, "Passwords do not match")
                & Check(fields.birthDate, DateTime.TryParse(birthDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out _), "Enter a date such as 2000-01-31");
        }

        private static bool Check(InputFieldHolder field, bool valid, string message)
        {
            if (valid)
                field.ShowDefaultMessage();
            else
                field.ShowMessage(message, true);
            return valid;
        }
    }
}

/*
 * Immutable login body serialized to JSON with username and password fields; two requests are
 * equal when both strings match.
 */
namespace BrineVio.Core.Models.API
{
    using Newtonsoft.Json;

    public class LoginRequestModel
    {
        /// <summary>
        /// Get-only and set once in the constructor; JsonProperty still lets Newtonsoft write it
        /// out.
        /// </summary>
        [JsonProperty("username")]
        public string Username { get; }

        [JsonProperty("password")]
        public string Password { get; }

        public LoginRequestModel(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public override bool Equals(object obj)
        {
            return obj is LoginRequestModel model &&
                   Username == model.Username &&
                   Password == model.Password;
        }

        public override int GetHashCode()
        {
            // Combines both fields' hashes, so equal requests hash the same. A null field
            // contributes 0, and the multiplications wrap in the default unchecked context.
            int hashCode = 568732665;
            hashCode = (hashCode * -1521134295) + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Username);
            hashCode = (hashCode * -1521134295) + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Password);
            return hashCode;
        }
    }
}

using System.Collections.Generic;

namespace Framework.WebApi.Communication.Outil
{
    /// <summary>
    /// Settings describing one client of an external identity provider.
    /// </summary>
    public class ConfigurationClientIdentity
    {
        /// <summary>
        /// Gets or sets the client identifier.
        /// </summary>
        /// <value>
        /// The client identifier.
        /// </value>
        public string ClientId { get; set; }        
        /// <summary>
        /// Gets or sets the name of the client.
        /// </summary>
        /// <value>
        /// The name of the client.
        /// </value>
        public string ClientName { get; set; }

        /// <summary>
        /// Specifies allowed URIs to redirect to after login
        /// </summary>
        public List<string> RedirectUris { get; set; }

        /// <summary>
        /// Specifies allowed URIs to redirect to after identity provider logout
        /// </summary>
        public List<string> PostLogoutRedirectUris { get; set; }

        /// <summary>
        /// Gets or sets the allowed CORS origins for JavaScript clients.
        /// </summary>
        /// <value>
        /// The allowed CORS origins.
        /// </value>
        public List<string> AllowedCorsOrigins { get; set; }

        /// <summary>
        /// Gets or sets the allowed scopes.
        /// </summary>
        /// <value>
        /// The allowed scopes.
        /// </value>
        public List<string> AllowedScopes { get; set; }

        /// <summary>
        /// Specifies the acton to be take for the user hits Cancel on a consent prompt
        /// </summary>
        public System.Uri CancelRedirectUri { get; set; }

        /// <summary>
        /// Lifetime of access token in seconds
        /// </summary>
        public int AccessTokenLifeTime { get; set; }
    }
}

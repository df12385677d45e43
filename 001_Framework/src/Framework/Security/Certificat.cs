/*
 * Holds a certificate's path, file name and password.
 */
namespace Framework.Security
{
    public class Certificat
    {
        public string Path { get; set; }
        public string File { get; set; }
        public string Password { get; set; }
    }
}

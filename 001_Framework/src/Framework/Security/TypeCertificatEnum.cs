namespace Framework.Security
{
    /// <summary>
    /// Clé privée qui signe un token : celle du certificat configuré, ou une mauvaise clé (tests).
    /// </summary>
    public enum TypeCertificatEnum
    {
        Correct,
        Wrong
    }
}

/*
 * Declares the contracts used here: a symmetric cipher with ECB and CBC encryption and decryption
 * over bytes or strings, IV get, set and randomize, plus an execution context exposing a Millesime
 * string.
 */
namespace SELDANIX.Anomalies.Contrats
{
    public interface IBlowFish
    {
        bool NonStandard { get; set; }
        byte[] DecryptCBC(byte[] ct);
        string DecryptCBC(string ct);
        byte[] DecryptECB(byte[] ct);
        string DecryptECB(string ct);
        void Dispose();
        byte[] EncryptCBC(byte[] pt);
        string EncryptCBC(string pt);
        byte[] EncryptECB(byte[] pt);
        string EncryptECB(string pt);
        byte[] GetIV();
        void SetIV(byte[] value);
        byte[] SetRandomIV();
    }

    public interface IContexteExecution
    {
        string Millesime { get; set; }
    }
}

/*
 * Blowfish in ECB or CBC mode over BouncyCastle's block engine, with the chaining done by hand in
 * Traiter, where every public method ends. The instance holds a key and a current IV that all CBC
 * calls share. The string EncryptCBC draws a fresh IV each time, and the string DecryptCBC
 * overwrites the stored IV with the one read from its input, so the byte-level CBC methods see
 * whichever IV was set last. Byte decryption expects whole blocks, while byte encryption pads with
 * zeros.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using SELDANIX.Anomalies.Contrats;

namespace SELDANIX.Anomalies.Implementations
{
    /// <summary>
    /// Chiffrement Blowfish (moteur de BouncyCastle) des valeurs nominatives de la base Dossier.
    /// La clé est le texte reçu (octets UTF-8). Les chaînes chiffrées sont en hexadécimal ; en CBC,
    /// le vecteur d'initialisation précède le texte chiffré. Un texte clair est complété de zéros
    /// jusqu'à un multiple de 8 octets, retirés au déchiffrement.
    /// </summary>
    public class BlowFish : IBlowFish, IDisposable
    {
        private const int TailleBloc = 8;

        private readonly byte[] cle;
        private byte[] iv;

        public BlowFish(string cle)
        {
            this.cle = Encoding.UTF8.GetBytes(cle);
            // Setting a random IV at once lets the byte CBC methods work without a prior SetIV;
            // the caller must still keep that IV to decrypt.
            SetRandomIV();
        }

        /// <summary>
        /// Si vrai, chaque mot de 32 bits est lu et écrit en petit-boutiste (implémentations non standard).
        /// </summary>
        public bool NonStandard { get; set; }

        public byte[] GetIV() => (byte[])iv.Clone();

        public void SetIV(byte[] value)
        {
            if (value == null || value.Length != TailleBloc)
            {
                throw new ArgumentException("Le vecteur d'initialisation doit faire 8 octets", nameof(value));
            }
            iv = (byte[])value.Clone();
        }

        public byte[] SetRandomIV()
        {
            iv = RandomNumberGenerator.GetBytes(TailleBloc);
            return GetIV();
        }

        public byte[] EncryptECB(byte[] pt) => pt == null ? null : Traiter(Completer(pt), true, null);

        public byte[] DecryptECB(byte[] ct) => ct == null ? null : Traiter(ct, false, null);

        /// <summary>
        /// Uses the stored IV as it is, unlike the string overload, so two calls with no
        /// SetRandomIV between them chain from the same vector.
        /// </summary>
        public byte[] EncryptCBC(byte[] pt) => pt == null ? null : Traiter(Completer(pt), true, GetIV());

        public byte[] DecryptCBC(byte[] ct) => ct == null ? null : Traiter(ct, false, GetIV());

        public string EncryptECB(string pt) => pt == null ? null : Convert.ToHexString(EncryptECB(Encoding.UTF8.GetBytes(pt)));

        public string DecryptECB(string ct) => ct == null ? null : EnTexte(DecryptECB(Convert.FromHexString(ct)));

        public string EncryptCBC(string pt)
        {
            if (pt == null) return null;
            SetRandomIV();
            return Convert.ToHexString(iv) + Convert.ToHexString(EncryptCBC(Encoding.UTF8.GetBytes(pt)));
        }

        public string DecryptCBC(string ct)
        {
            if (ct == null) return null;
            var octets = Convert.FromHexString(ct);
            // Overwrites the stored IV. Input shorter than eight bytes makes AsSpan throw.
            SetIV(octets.AsSpan(0, TailleBloc).ToArray());
            return EnTexte(DecryptCBC(octets.AsSpan(TailleBloc).ToArray()));
        }

        public void Dispose()
        {
            Array.Clear(cle, 0, cle.Length);
        }

        private static byte[] Completer(byte[] pt)
        {
            // Rounds up to the next multiple of 8: 13 bytes give 16, 8 stay 8, and an empty input
            // gives an empty array, which encrypts to nothing.
            var complete = new byte[(pt.Length + TailleBloc - 1) / TailleBloc * TailleBloc];
            Array.Copy(pt, complete, pt.Length);
            return complete;
        }

        /// <summary>
        /// Strips every trailing NUL, both the padding and any that the plaintext itself ended
        /// with.
        /// </summary>
        private static string EnTexte(byte[] pt) => Encoding.UTF8.GetString(pt).TrimEnd('\0');

        /// <summary>
        /// Chiffre ou déchiffre bloc par bloc ; avec un vecteur, chaîne les blocs (CBC).
        /// </summary>
        private byte[] Traiter(byte[] entree, bool chiffrer, byte[] vecteur)
        {
            // Reached only by decryption input, since encryption input has been padded to whole
            // blocks.
            if (entree.Length % TailleBloc != 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la taille du texte chiffré ({0}) n'est pas un multiple de {1}", entree.Length, TailleBloc));
            }
            var moteur = new BlowfishEngine();
            moteur.Init(chiffrer, new KeyParameter(cle));
            var sortie = new byte[entree.Length];
            var precedent = vecteur;
            var bloc = new byte[TailleBloc];
            for (int i = 0; i < entree.Length; i += TailleBloc)
            {
                Array.Copy(entree, i, bloc, 0, TailleBloc);
                if (chiffrer && precedent != null)
                {
                    // CBC encryption XORs each plaintext block with the previous ciphertext block,
                    // or with the IV for the first block, before the engine runs.
                    for (int j = 0; j < TailleBloc; j++) bloc[j] ^= precedent[j];
                }
                // With NonStandard set, each 32-bit half is reversed before and after the engine;
                // without it, both calls do nothing.
                Inverser(bloc);
                moteur.ProcessBlock(bloc, 0, sortie, i);
                Inverser(sortie.AsSpan(i, TailleBloc));
                if (!chiffrer && precedent != null)
                {
                    // On decryption the XOR comes after the engine and uses the previous
                    // ciphertext block, which is why precedent is then taken from entree rather
                    // than from sortie.
                    for (int j = 0; j < TailleBloc; j++) sortie[i + j] ^= precedent[j];
                }
                if (precedent != null)
                {
                    precedent = chiffrer ? sortie.AsSpan(i, TailleBloc).ToArray() : entree.AsSpan(i, TailleBloc).ToArray();
                }
            }
            return sortie;
        }

        private void Inverser(Span<byte> bloc)
        {
            if (NonStandard)
            {
                bloc.Slice(0, 4).Reverse();
                bloc.Slice(4, 4).Reverse();
            }
        }
    }
}

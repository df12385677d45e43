/*
 * Checks how BundleResult<T> derives Status and IsOk from the severities in its Erreurs list and
 * from HttpStatus, and how it keeps attachments by key.
 */
using System.Net;
using Framework.Commun;
using Xunit;

namespace Framework.Tests
{
    public class BundleResultTests
    {
        [Fact]
        public void UnResultatNeufEstOk()
        {
            var resultat = new BundleResult<int>();

            Assert.True(resultat.IsOk);
            Assert.Equal(NiveauErreurEnum.Ok, resultat.Status);
        }

        [Fact]
        public void LeStatutEstLeNiveauLePlusGrave()
        {
            var resultat = new BundleResult<int>();
            resultat.AjouterAvertissement("a");
            Assert.Equal(NiveauErreurEnum.Avertissement, resultat.Status);
            Assert.False(resultat.IsOk);

            resultat.AjouterErreur("e");
            resultat.AjouterAvertissement("b");
            Assert.Equal(NiveauErreurEnum.Erreur, resultat.Status);
            // Les anciens noms désignent les mêmes niveaux.
            Assert.Equal(NiveauErreurEnum.Fatal, resultat.Status);
            Assert.Equal(NiveauErreurEnum.ERROR, resultat.Status);
        }

        [Fact]
        public void UneInformationNeDegradePasLeStatut()
        {
            var resultat = new BundleResult<int>();
            // An entry added straight to Erreurs, without the Ajouter helpers, is still weighed,
            // but Information ranks no higher than Ok.
            resultat.Erreurs.Add(new Erreur { Gravite = NiveauErreurEnum.Information, Message = "i" });

            Assert.Equal(NiveauErreurEnum.Ok, resultat.Status);
            Assert.True(resultat.IsOk);
        }

        [Fact]
        public void UnStatutHttpEnErreurRendLeResultatNonOk()
        {
            var resultat = new BundleResult<int> { HttpStatus = HttpStatusCode.NotFound };

            // Status stays Ok since no error was added, yet IsOk is false, because IsOk also looks
            // at the HTTP status.
            Assert.Equal(NiveauErreurEnum.Ok, resultat.Status);
            Assert.False(resultat.IsOk);
        }

        [Fact]
        public void UnePieceJointeGardeLaPremiereValeurEtSonType()
        {
            var resultat = new BundleResult<int>();
            resultat.AjouterPieceJointe("cle", "premier");
            // A second attachment under the same key leaves the first in place. Asking for it as
            // another type, or for a missing key, gives null rather than throwing.
            resultat.AjouterPieceJointe("cle", "second");

            Assert.Equal("premier", resultat.ObtenirPieceJointe<string>("cle"));
            Assert.Null(resultat.ObtenirPieceJointe<System.Uri>("cle"));
            Assert.Null(resultat.ObtenirPieceJointe<string>("absente"));
        }
    }
}

/*
 * Provides a fixed catalogue of anomaly settings together with one integer millesime value that is
 * set when the object is built. A caller creates an instance with that value and can call
 * SaitTraiter to test whether a given value matches it. It then calls
 * ObtenirListeParametrageAnomaliesProgrammees to get the catalogue wrapped in a BundleResult. The
 * stored integer is the only state. The catalogue is rebuilt from literals on every call and does
 * not depend on that integer. The class imposes no call order, so the list can be requested
 * whether or not SaitTraiter was called first.
 */
using System.Collections.Generic;
using SELDANIX.Anomalies.Contrats;
using SELDANIX.Anomalies.Modeles;
using Framework.Commun;
using Microsoft.Extensions.Logging;
using ParseurDicoDR;

namespace SELDANIX.Anomalies.Implementations
{
    /// <summary>
    /// Implements both the data-store contract for scheduled anomaly settings and the millesime
    /// strategy contract, so one object answers two questions: whether it applies to value N, and
    /// what the settings are. Instances differ only in the stored integer. Two instances built with
    /// different values return identical catalogues, so any difference in settings from one value
    /// to another has to come from choosing another implementation, not from this class's data.
    /// </summary>
    public class DataStoreParametrageAnomaliesProgrammees : IDataStoreParametrageAnomaliesProgrammees, IStrategieMillesime
    {
        /// <summary>
        /// This is the class's only field. In the code here it is set once by the constructor and
        /// read only by SaitTraiter. It is not marked readonly, so the compiler would allow it to
        /// be reassigned elsewhere in the class. Keeping the assignment in the constructor alone
        /// keeps SaitTraiter's answer stable for the life of the instance, which matters if a
        /// caller picks an instance once and keeps it.
        /// </summary>
        private int millesimeTraite;

        /// <summary>
        /// Accepts any int with no range check, so zero, negative numbers and very large values are
        /// all taken as given, and SaitTraiter will then match exactly that value. For example, an
        /// instance built with 0 answers true only to SaitTraiter(0), and one built with -1 answers
        /// true only to SaitTraiter(-1).
        /// </summary>
        public DataStoreParametrageAnomaliesProgrammees(int millesime)
        {
            // The value is stored exactly as passed, with no validation or conversion. Because int
            // is a value type, later changes to the caller's variable do not affect the stored
            // value.
            millesimeTraite = millesime;
        }

        /// <summary>
        /// Tests for an exact match to decide whether this instance handles a given millesime.
        /// There is no range, nearest-value or fallback logic. For example, an instance built with
        /// 7 returns true for SaitTraiter(7) and false for both SaitTraiter(6) and SaitTraiter(8).
        /// Comparing two ints cannot fail, so this method has no error path and never throws.
        /// </summary>
        public bool SaitTraiter(int millesime)
        {
            // The comparison uses the value stored at construction, so a given argument produces
            // the same answer on every call to the same instance, however many times it is called.
            return millesimeTraite == millesime;
        }

        /// <summary>
        /// Builds and returns the catalogue. Each call allocates a new List, so a caller that adds,
        /// removes or edits items in the returned sequence does not change what the next call
        /// returns. The method ignores millesimeTraite and does not consult SaitTraiter, so it
        /// returns the same 156 entries whatever value the instance was built with. It has no
        /// branch or failure path: the only outcome is a bundle whose Result is the freshly built
        /// list.
        /// </summary>
        public BundleResult<IEnumerable<ParametrageAnomalie>> ObtenirListeParametrageAnomaliesProgrammees()
        {
            var lstParametrageAnomalies = new List<ParametrageAnomalie>()
            {
                /*1*/   new ParametrageAnomalie() { Id=171,   CodeMetier="118",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*2*/   new ParametrageAnomalie() { Id=1527,  CodeMetier="160",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*3*/   new ParametrageAnomalie() { Id=644,   CodeMetier="2042NR_Foyerfiscal_Datedepart",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*4*/   new ParametrageAnomalie() { Id=645,   CodeMetier="2042NR_Foyerfiscal_Dateretour",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*5*/   new ParametrageAnomalie() { Id=998,   CodeMetier="507",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*6*/   new ParametrageAnomalie() { Id=1161,  CodeMetier="508",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*7*/   new ParametrageAnomalie() { Id=1162,  CodeMetier="509",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*8*/   new ParametrageAnomalie() { Id=1164,  CodeMetier="511",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*9*/   new ParametrageAnomalie() { Id=1507,  CodeMetier="512",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*10*/  new ParametrageAnomalie() { Id=1170,  CodeMetier="513",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*11*/  new ParametrageAnomalie() { Id=1160,  CodeMetier="514",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*12*/  new ParametrageAnomalie() { Id=1176,  CodeMetier="515",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*13*/  new ParametrageAnomalie() { Id=992,   CodeMetier="5HP",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*14*/  new ParametrageAnomalie() { Id=993,   CodeMetier="5IP",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*15*/  new ParametrageAnomalie() { Id=994,   CodeMetier="5JP",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*16*/  new ParametrageAnomalie() { Id=953,   CodeMetier="5KN",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*17*/  new ParametrageAnomalie() { Id=954,   CodeMetier="5LN",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*18*/  new ParametrageAnomalie() { Id=955,   CodeMetier="5MN",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*19*/  new ParametrageAnomalie() { Id=1432,  CodeMetier="648",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*20*/  new ParametrageAnomalie() { Id=268,   CodeMetier="692",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*21*/  new ParametrageAnomalie() { Id=695,   CodeMetier="7FL",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*22*/  new ParametrageAnomalie() { Id=717,   CodeMetier="7II",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*23*/  new ParametrageAnomalie() { Id=1510,  CodeMetier="984",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*24*/  new ParametrageAnomalie() { Id=30,    CodeMetier="ABS2047",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*25*/  new ParametrageAnomalie() { Id=1088,  CodeMetier="AK1",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*26*/  new ParametrageAnomalie() { Id=98,    CodeMetier="AdresseNonValide",DeclarationId=0,Formule="A IMPLEMENTER"},
                /*27*/  new ParametrageAnomalie() { Id=1518,  CodeMetier="Adresse_PAC_Maj",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*28*/  new ParametrageAnomalie() { Id=1573,  CodeMetier="Adresse_PAC_Maj2",DeclarationId=0,Formule="A IMPLEMENTER" },
                /*29*/  new ParametrageAnomalie() { Id=1089, CodeMetier="BK1", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*30*/  new ParametrageAnomalie() { Id=507, CodeMetier="Base_nette_IFI_decompte", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*31*/  new ParametrageAnomalie() { Id=1508, CodeMetier="CGBH", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*32*/  new ParametrageAnomalie() { Id=1090, CodeMetier="CK1", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*33*/  new ParametrageAnomalie() { Id=1049, CodeMetier="COL", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*34*/  new ParametrageAnomalie() { Id=1192, CodeMetier="COL1", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*35*/  new ParametrageAnomalie() { Id=506, CodeMetier="CSGCRDS", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*36*/  new ParametrageAnomalie() { Id=562, CodeMetier="ComNaisCNS", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*37*/  new ParametrageAnomalie() { Id=632, CodeMetier="CoordonneesBancaires", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*38*/  new ParametrageAnomalie() { Id=538, CodeMetier="Courrier2042", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*39*/  new ParametrageAnomalie() { Id=1091, CodeMetier="DK1", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*40*/  new ParametrageAnomalie() { Id=577, CodeMetier="DateNaisPreImpPNSais", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*41*/  new ParametrageAnomalie() { Id=575, CodeMetier="DateNaisPreImpVNSais", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*42*/  new ParametrageAnomalie() { Id=798, CodeMetier="DateNais_PAC", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*43*/  new ParametrageAnomalie() { Id=1574, CodeMetier="DateNais_PAC2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*44*/  new ParametrageAnomalie() { Id=579, CodeMetier="Date_Evt", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*45*/  new ParametrageAnomalie() { Id=1124, CodeMetier="DecesCM", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*46*/  new ParametrageAnomalie() { Id=1125, CodeMetier="DecesCMSans", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*47*/  new ParametrageAnomalie() { Id=1126, CodeMetier="DecesCS", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*48*/  new ParametrageAnomalie() { Id=1127, CodeMetier="DecesCSSans", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*49*/  new ParametrageAnomalie() { Id=795, CodeMetier="DemRatNRens", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*50*/  new ParametrageAnomalie() { Id=503, CodeMetier="DepLimite", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*51*/  new ParametrageAnomalie() { Id=799, CodeMetier="DeptNaissancePACharge", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*52*/  new ParametrageAnomalie() { Id=1101, CodeMetier="DetailFraisReelsSup5", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*53*/  new ParametrageAnomalie() { Id=115, CodeMetier="Devalidation", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*54*/  new ParametrageAnomalie() { Id=641, CodeMetier="DonneesContact", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*55*/  new ParametrageAnomalie() { Id=1092, CodeMetier="EK1", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*56*/  new ParametrageAnomalie() { Id=464, CodeMetier="ETRANG", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*57*/  new ParametrageAnomalie() { Id=803, CodeMetier="Enf21CaseJN", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*58*/  new ParametrageAnomalie() { Id=804, CodeMetier="Enf25CaseN", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*59*/  new ParametrageAnomalie() { Id=670, CodeMetier="Enf7ans", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*60*/  new ParametrageAnomalie() { Id=671, CodeMetier="Enf7ansGAlt", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*61*/  new ParametrageAnomalie() { Id=668, CodeMetier="EnfEtuSupChg", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*62*/  new ParametrageAnomalie() { Id=669, CodeMetier="EnfEtuSupChgGAlt", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*63*/  new ParametrageAnomalie() { Id=673, CodeMetier="EnfEtuSupChgGAltInf", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*64*/  new ParametrageAnomalie() { Id=672, CodeMetier="EnfEtuSupChgInf", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*65*/  new ParametrageAnomalie() { Id=793, CodeMetier="EnfMajCaseF", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*66*/  new ParametrageAnomalie() { Id=794, CodeMetier="EnfMajCaseH", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*67*/  new ParametrageAnomalie() { Id=792, CodeMetier="EnfMajCaseJ", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*68*/  new ParametrageAnomalie() { Id=791, CodeMetier="EnfMajCaseN", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*69*/  new ParametrageAnomalie() { Id=801, CodeMetier="EnfMinCaseJ", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*70*/  new ParametrageAnomalie() { Id=802, CodeMetier="EnfMinCaseN", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*71*/  new ParametrageAnomalie() { Id=796, CodeMetier="EnfMinDemiP", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*72*/  new ParametrageAnomalie() { Id=1093, CodeMetier="FK1", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*73*/  new ParametrageAnomalie() { Id=1103, CodeMetier="FReelInfDedForf", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*74*/  new ParametrageAnomalie() { Id=811, CodeMetier="GAINS_PERTES", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*75*/  new ParametrageAnomalie() { Id=1464, CodeMetier="HabilitationEmetteurInvalide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*76*/  new ParametrageAnomalie() { Id=1480, CodeMetier="HabilitationPartenaireEDIInvalide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*77*/  new ParametrageAnomalie() { Id=800, CodeMetier="LieuNaissancePACharge", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*78*/  new ParametrageAnomalie() { Id=635, CodeMetier="MailNonValide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*79*/  new ParametrageAnomalie() { Id=1039, CodeMetier="MicroFoncier", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*80*/  new ParametrageAnomalie() { Id=1449, CodeMetier="NoAdreseGestionnaire", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*81*/  new ParametrageAnomalie() { Id=1466, CodeMetier="NoAdresseCabinet", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*82*/  new ParametrageAnomalie() { Id=1458, CodeMetier="NoAdresseEmetteur", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*83*/  new ParametrageAnomalie() { Id=1465, CodeMetier="NoAdresseEntite", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*84*/  new ParametrageAnomalie() { Id=1467, CodeMetier="NoAdressePartenaireEDI", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*85*/  new ParametrageAnomalie() { Id=1472, CodeMetier="NoCPCabinet", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*86*/  new ParametrageAnomalie() { Id=1459, CodeMetier="NoCPEmetteur", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*87*/  new ParametrageAnomalie() { Id=1468, CodeMetier="NoCPEntite", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*88*/  new ParametrageAnomalie() { Id=1450, CodeMetier="NoCPGestionnaire", DeclarationId=0, Formule="A IMPLEMENTER" },  
                /*89*/  new ParametrageAnomalie() { Id=1478, CodeMetier="NoCPPartenaireEDI", DeclarationId=0, Formule="A IMPLEMENTER" },  
                /*90*/  new ParametrageAnomalie() { Id=1456, CodeMetier="NoCabinet", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*91*/  new ParametrageAnomalie() { Id=1454, CodeMetier="NoEmetteur", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*92*/  new ParametrageAnomalie() { Id=1455, CodeMetier="NoEntite", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*93*/  new ParametrageAnomalie() { Id=1448, CodeMetier="NoGestionnairePatrimoine", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*94*/  new ParametrageAnomalie() { Id=1462, CodeMetier="NoHabilitationEmetteur", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*95*/  new ParametrageAnomalie() { Id=1479, CodeMetier="NoHabilitationPartenaireEDI", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*96*/  new ParametrageAnomalie() { Id=1457, CodeMetier="NoPartenaireEDI", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*97*/  new ParametrageAnomalie() { Id=1474, CodeMetier="NoSIRETCabinet", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*98*/  new ParametrageAnomalie() { Id=1461, CodeMetier="NoSIRETEmetteur", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*99*/  new ParametrageAnomalie() { Id=1470, CodeMetier="NoSIRETEntite", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*100*/ new ParametrageAnomalie() { Id=1452, CodeMetier="NoSIRETGestionnaire", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*101*/ new ParametrageAnomalie() { Id=1473, CodeMetier="NoVilleCabinet", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*102*/ new ParametrageAnomalie() { Id=1460, CodeMetier="NoVilleEmetteur", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*103*/ new ParametrageAnomalie() { Id=1469, CodeMetier="NoVilleEntite", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*104*/ new ParametrageAnomalie() { Id=1451, CodeMetier="NoVilleGestionnaire", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*105*/ new ParametrageAnomalie() { Id=1476, CodeMetier="NoVillePartenaireEDI", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*106*/ new ParametrageAnomalie() { Id=660, CodeMetier="NomBenFraisGarde7GA", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*107*/ new ParametrageAnomalie() { Id=661, CodeMetier="NomBenFraisGarde7GB", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*108*/ new ParametrageAnomalie() { Id=662, CodeMetier="NomBenFraisGarde7GC", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*109*/ new ParametrageAnomalie() { Id=663, CodeMetier="NomBenFraisGarde7GD", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*110*/ new ParametrageAnomalie() { Id=664, CodeMetier="NomBenFraisGarde7GE", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*111*/ new ParametrageAnomalie() { Id=665, CodeMetier="NomBenFraisGarde7GF", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*112*/ new ParametrageAnomalie() { Id=666, CodeMetier="NomBenFraisGarde7GG", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*113*/ new ParametrageAnomalie() { Id=667, CodeMetier="NomBenFraisGarde7GM", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*114*/ new ParametrageAnomalie() { Id=788, CodeMetier="NomMaritalPACInvalide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*115*/ new ParametrageAnomalie() { Id=1575, CodeMetier="NomMaritalPACInvalide2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*116*/ new ParametrageAnomalie() { Id=786, CodeMetier="NomPACNSais", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*117*/ new ParametrageAnomalie() { Id=1576, CodeMetier="NomPACNSais2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*118*/ new ParametrageAnomalie() { Id=785, CodeMetier="Nsup", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*119*/ new ParametrageAnomalie() { Id=637, CodeMetier="NumTelFixeNonValide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*120*/ new ParametrageAnomalie() { Id=634, CodeMetier="NumTelNonValide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*121*/ new ParametrageAnomalie() { Id=636, CodeMetier="NumTelPortableNonValide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*122*/ new ParametrageAnomalie() { Id=1193, CodeMetier="NumVoieIsNotEntier", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*123*/ new ParametrageAnomalie() { Id=805, CodeMetier="PAC_Adresse", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*124*/ new ParametrageAnomalie() { Id=789, CodeMetier="PAC_Nom", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*125*/ new ParametrageAnomalie() { Id=1577, CodeMetier="PAC_Nom2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*126*/ new ParametrageAnomalie() { Id=790, CodeMetier="PAC_Prenom", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*127*/ new ParametrageAnomalie() { Id=1578, CodeMetier="PAC_Prenom2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*128*/ new ParametrageAnomalie() { Id=504, CodeMetier="PartHaut", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*129*/ new ParametrageAnomalie() { Id=1130, CodeMetier="PasDestinataireValidEDI", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*130*/ new ParametrageAnomalie() { Id=1198, CodeMetier="PaysEtrPAC", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*131*/ new ParametrageAnomalie() { Id=787, CodeMetier="PrenomPACNSais", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*132*/ new ParametrageAnomalie() { Id=1579, CodeMetier="PrenomPACNSais2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*133*/ new ParametrageAnomalie() { Id=797, CodeMetier="Qualite_PAC", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*134*/ new ParametrageAnomalie() { Id=1580, CodeMetier="Qualite_PAC2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*135*/ new ParametrageAnomalie() { Id=627, CodeMetier="ReducImpotEtranger", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*136*/ new ParametrageAnomalie() { Id=505, CodeMetier="RevHaut", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*137*/ new ParametrageAnomalie() { Id=686, CodeMetier="RevPVDec", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*138*/ new ParametrageAnomalie() { Id=1293, CodeMetier="RevenusTK1", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*139*/ new ParametrageAnomalie() { Id=1302, CodeMetier="RevenusTK10", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*140*/ new ParametrageAnomalie() { Id=1303, CodeMetier="RevenusTK11", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*141*/ new ParametrageAnomalie() { Id=1294, CodeMetier="RevenusTK2", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*142*/ new ParametrageAnomalie() { Id=1295, CodeMetier="RevenusTK3", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*143*/ new ParametrageAnomalie() { Id=1296, CodeMetier="RevenusTK4", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*144*/ new ParametrageAnomalie() { Id=1297, CodeMetier="RevenusTK5", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*145*/ new ParametrageAnomalie() { Id=1298, CodeMetier="RevenusTK6", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*146*/ new ParametrageAnomalie() { Id=1299, CodeMetier="RevenusTK7", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*147*/ new ParametrageAnomalie() { Id=1300, CodeMetier="RevenusTK8", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*148*/ new ParametrageAnomalie() { Id=1301, CodeMetier="RevenusTK9", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*149*/ new ParametrageAnomalie() { Id=1453, CodeMetier="SIRETActPrinc", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*150*/ new ParametrageAnomalie() { Id=1475, CodeMetier="SIRETCabinetInvalide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*151*/ new ParametrageAnomalie() { Id=1463, CodeMetier="SIRETEmetteurInvalide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*152*/ new ParametrageAnomalie() { Id=1471, CodeMetier="SIRETEntiteInvalide", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*153*/ new ParametrageAnomalie() { Id=1129, CodeMetier="Teletrans", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*154*/ new ParametrageAnomalie() { Id=537, CodeMetier="TotEch", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*155*/ new ParametrageAnomalie() { Id=580, CodeMetier="Type_Evt", DeclarationId=0, Formule="A IMPLEMENTER" },
                /*156*/ new ParametrageAnomalie() { Id=1123, CodeMetier="ValidEDIIFI_Inf_1300000", DeclarationId=0, Formule="A IMPLEMENTER" },
            };
            
            // Wraps the list in a BundleResult, setting only its Result property. The list is
            // exposed as IEnumerable<ParametrageAnomalie>, so callers see a sequence, although the
            // object underneath is the List built above. Any other BundleResult properties keep
            // the values its own initialization gives them, because the object initializer assigns
            // nothing else. Counting the returned sequence gives 156.
            return new BundleResult<IEnumerable<ParametrageAnomalie>>
            {
                Result = lstParametrageAnomalies
            };
        }
    }
}

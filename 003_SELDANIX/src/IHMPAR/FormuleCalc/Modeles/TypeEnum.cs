namespace SELDANIX.IHMPAR.FormuleCalc.Modeles
{
	/// <summary>
	/// Data types of the fields on rule entry screens.
	/// </summary>
	public enum TypeEnum
	{
		Valeur,
		Nombre,
		Annee,
		Coche,
		Age,
		Date,
		Taux,
		Taux100,
		Forcage,
		Chaine,
		AdresseFrancaise,
		Combo,
		Memo,
		AdresseMondiale,
		Pays,
		Commune,
		DecimalType,
		/// <summary>
		/// RadioBoutons must stay last so the existing members keep their numeric values.
		/// </summary>
		Libelle,
		/// <summary>
		/// Cas spécial, représente le type de donnée des boutons radio en IHM PAR.
		/// </summary>
		RadioBoutons
	}
}

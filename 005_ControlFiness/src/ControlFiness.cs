namespace ControlFiness {
	/// <summary>
	/// The four care activity fields; each matches one *Flag column in NomColonne.
	/// GEOGRAPHIQUE checks only that the establishment belongs to the PMSI FINESS, whatever its flags.
	/// </summary>
	public enum Champ {
		Medicine,
		Rehabilitation,
		HomeHospitalization,
		Psychiatry,
		GEOGRAPHIQUE
	}
	/// <summary>
	/// Columns of the facility table, in declared order.
	/// </summary>
	public enum NomColonne {
		finessPmsi,
		noFinessJur,
		noFinessEta,
		CorporateName,
		MedicineFlag,
		RehabilitationFlag,
		HomeHospitalizationFlag,
		PsychiatryFlag,
		idRes,
		niveau,
		annee
	}
}

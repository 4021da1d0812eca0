namespace ControlFiness {
	/// <summary>
	/// The four care activity fields; each matches one *Flag column in NomColonne.
	/// </summary>
	public enum Champ {
		Medicine,
		Rehabilitation,
		HomeHospitalization,
		Psychiatry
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

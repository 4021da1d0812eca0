namespace ETAPESTT
{
    /// <summary>
    /// Couple UM et FINESS géographique; deux couples de mêmes valeurs sont égaux.
    /// </summary>
    public struct UmFinessPair<T1, T2>
    {
        public UmFinessPair(T1 um, T2 fgeo)
        {
            this.um = um;
            this.fgeo = fgeo;
        }

        public T1 um { get; }
        public T2 fgeo { get; }
    }
}

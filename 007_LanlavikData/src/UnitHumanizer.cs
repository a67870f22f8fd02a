namespace Lanlavik.Data
{
    /// <summary>
    /// Specify the unit type in input.
    /// </summary>
    public enum UnitHumanizer
    {
        /// <summary>
        /// Set for default value.
        /// </summary>
        UnknownUnit,

        /// <summary>
        /// Electronic Space Unit.
        /// </summary>
        ElectronicSpaceUnit,
        
        /// <summary>
        /// Electronic Speed Unit.
        /// </summary>
        ElectronicSpeedUnit,

        /// <summary>
        /// Data Storage Unit (même valeur que <see cref="ElectronicSpaceUnit"/>).
        /// </summary>
        DataStorageUnit = ElectronicSpaceUnit
    }
}

using Lanlavik.Data;
using Lanlavik.Diagnostics;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// This method check if remains enough available activations for the current licence and optionaly updates this licence if there are available activations.
    /// </summary>
    /// <returns>True if there are remainings activations otherwise false</returns>
    public delegate bool CheckExternalRemainingActivableMachine(
        #region Techinical Params
        string idLicence,       //Id of the licence
        byte[] machineHash,     //Hash of the machine

        out bool activationOnNewMachine,    //true if is not already in the computer list out the licence
        out bool willUseTolerance,          //true if use the tolerance flag
        out int numberOfPreviousActivations,//number of time the computer has be activate on this licence
        #endregion
        out BusinessResult br //Business Result
        );
}

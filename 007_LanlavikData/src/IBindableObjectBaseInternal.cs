/*
 * Internal contract to raise a property change by name and to switch such notices off and back on.
 */
namespace Lanlavik.Data
{
    internal interface IBindableObjectBaseInternal
    {
        void RaisePropertyChanged(string propertyName);
        void DisableRaisePropertyChanged();
        void EnableRaisePropertyChanged();
    }
}

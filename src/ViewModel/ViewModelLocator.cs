/*
  ViewModelLocator.cs for viewmodel
  QUALEDOR
*/

#region Using directives

using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

#endregion

namespace QUALEDOR.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Lets Main resolve MainViewModel from the same SimpleIoc container it is registered
            // in.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                // Without a key, SimpleIoc hands back one cached instance, so every binding to
                // Main shares it.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}

/*
 * Picks which notice to show after a license key is entered. The injected validator checks the
 * key: a passing key shows the super-sale dialog and any other key shows the base dialog. The
 * caller supplies all three collaborators.
 */
using Common.DravotoDialogs;
using Common.Tools.LicenseValidation;

namespace VideoConverter.Tools
{
	public class CommonNotifyDialogShower : ICommonNotifyDialogShower
	{
		private INotifyDialogShower _baseDialogShower;
        private INotifyDialogShower _superSaleDialogShower;
        private IValidator _superSalePackValidator;

		public CommonNotifyDialogShower(INotifyDialogShower baseDialogShower, INotifyDialogShower superSaleDialogShower, IValidator superSalePackValidator)
		{
            _baseDialogShower = baseDialogShower;
		    _superSaleDialogShower = superSaleDialogShower;
		    _superSalePackValidator = superSalePackValidator;
		}

		public void Show(string key)
		{
			if (_superSalePackValidator.Check(key))
            {
                _superSaleDialogShower.Show();
            }
			else
            {
                _baseDialogShower.Show();
            }
		}
	}
}

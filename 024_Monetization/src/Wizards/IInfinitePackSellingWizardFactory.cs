/*
 * Factory that produces infinite pack selling wizards with no creation arguments.
 */
namespace Monetization.Wizards
{
    public interface IInfinitePackSellingWizardFactory
    {
        IInfinitePackSellingWizard CreateInstance();
    }
}

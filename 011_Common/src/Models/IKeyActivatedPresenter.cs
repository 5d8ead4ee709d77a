using System;
using Common.Features;

namespace Common.Models
{
    /// <summary>
    /// Shows a pack's activated key when its condition holds, else runs the alternative action.
    /// </summary>
    public interface IKeyActivatedPresenter : IPresenter
    {
        IKeyActivatedPresenter WithTitle(string windowTitle);

        IKeyActivatedPresenter WithKey(string licenseKey);

        IKeyActivatedPresenter WithCondition(Func<bool> conditionPredicate);

        IKeyActivatedPresenter WithAlternativeAction(Action alternativeAction);

        IKeyActivatedPresenter IfFeatureIsAplicable(IBusinessFeature feature);
    }
}

using System;
using Common.Features;

namespace Common.Models
{
    public interface IActivatedKeyWindowPresenterBuilder
    {
        IActivatedKeyWindowPresenterBuilder WithBindablePresenter(IBindablePresenter presenter);

        IActivatedKeyWindowPresenterBuilder WithOwner(object owner);

        IActivatedKeyWindowPresenterBuilder WithTitle(string windowTitle);

        IActivatedKeyWindowPresenterBuilder WithKey(string licenseKey);

        IActivatedKeyWindowPresenterBuilder WithCondition(Func<bool> conditionPredicate);

        IActivatedKeyWindowPresenterBuilder WithConditionNotMetAction(Action conditionNotMetAction);

        IActivatedKeyWindowPresenterBuilder IfFeatureIsAplicable(IBusinessFeature feature);

        IPresenter Build();
    }
}

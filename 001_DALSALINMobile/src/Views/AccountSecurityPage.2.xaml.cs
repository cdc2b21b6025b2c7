using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace DALSALIN.Mobile.Views
{
    public partial class AccountSecurityPage : BaseContentPage
    {
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::DALSALIN.Mobile.Views.AccountSecurityPage));
            newUserNameEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "newUserNameEntry");
            usernameChangeBehaviour = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "usernameChangeBehaviour");
            currentPasswordcurrentUserNameEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "currentPasswordcurrentUserNameEntry");
            currentPasswordTextBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "currentPasswordTextBehavior");
            currentPasswordEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "currentPasswordEntry");
            currentPasswordTextChangedBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "currentPasswordTextChangedBehavior");
            newpasswordEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "newpasswordEntry");
            newPasswordTextChangedBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "newPasswordTextChangedBehavior");
            newPasswordUnFocusedBehaviour = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "newPasswordUnFocusedBehaviour");
            confirmPasswordEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "confirmPasswordEntry");
            confirmPasswordTextChangedBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "confirmPasswordTextChangedBehavior");
            securityQuestionOneStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestionOneStack");
            securityQuestionOneEditStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestionOneEditStack");
            picSecurityQuestionSelection = global::Xamarin.Forms.NameScopeExtensions.FindByName<Picker>((Element)this, "picSecurityQuestionSelection");
            editedAnswerOneEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "editedAnswerOneEntry");
            questionOneAnswerTextChangedBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "questionOneAnswerTextChangedBehavior");
            securityQuestionTwoStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestionTwoStack");
            securityQuestionTwoEditStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestionTwoEditStack");
            picSecurityQuestionTwoSelection = global::Xamarin.Forms.NameScopeExtensions.FindByName<Picker>((Element)this, "picSecurityQuestionTwoSelection");
            editedAnswerTwoEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "editedAnswerTwoEntry");
            questionTwoAnswerTextChangedBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "questionTwoAnswerTextChangedBehavior");
            securityQuestionThreeStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestionThreeStack");
            securityQuestionThreeEditStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestionThreeEditStack");
            picSecurityQuestionThreeSelection = global::Xamarin.Forms.NameScopeExtensions.FindByName<Picker>((Element)this, "picSecurityQuestionThreeSelection");
            editedAnswerThreeEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "editedAnswerThreeEntry");
            questionThreeAnswerTextChangedBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "questionThreeAnswerTextChangedBehavior");
            securityQuestioFourStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestioFourStack");
            securityQuestionFourEditStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<StackLayout>((Element)this, "securityQuestionFourEditStack");
            picSecurityQuestionFourSelection = global::Xamarin.Forms.NameScopeExtensions.FindByName<Picker>((Element)this, "picSecurityQuestionFourSelection");
            editedAnswerFourEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<Entry>((Element)this, "editedAnswerFourEntry");
            questionFourAnswerTextChangedBehavior = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::DALSALIN.Mobile.Behaviors.EventToCommand.EventToCommandBehavior>((Element)this, "questionFourAnswerTextChangedBehavior");
        }
    }
}

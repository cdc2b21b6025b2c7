/*
 * Declares a delegate type taking only a sender object and returning nothing.
 */
namespace DALSALIN.Mobile.ViewModels
{
    public delegate void FAQAnswerOnWebViewDelegate(object sender);
}

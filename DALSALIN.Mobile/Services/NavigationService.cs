/*
 * Keeps a registry of page keys to page types and drives one CustomNavigationView, which
 * Initialize must supply before any navigation call. NavigateToAsync resolves a key to a type,
 * removes any existing instance of that page from the stack, builds a new one by reflection and
 * pushes it. A one-slot semaphore runs these calls one at a time, and their errors are logged, not
 * thrown. Keys are compared with page type names, so registered keys are expected to equal class
 * names. The other methods reshape the stack around the landing, home, email and sign-in flows by
 * inserting, removing and popping pages, and they record visited screens in StartServiceManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Utilities;
using DALSALIN.Mobile.ViewModels;
using DALSALIN.Mobile.Views;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Services
{
    public class NavigationService : IDalsalinNavigationService
    {
        /// <summary>
        /// Filled by Configure; it also serves as the lock object for CurrentPageKey and Configure.
        /// </summary>
        private readonly Dictionary<string, Type> _pagesByKey = new Dictionary<string, Type>();

        /// <summary>
        /// Set only by Initialize; most methods dereference it without a null check.
        /// </summary>
        private CustomNavigationView _navigation;

        /// <summary>
        /// Lets one keyed navigation run at a time; the OutagesPage path returns before taking it.
        /// </summary>
        private readonly SemaphoreSlim _navigationLock = new SemaphoreSlim(1, 1);

        public string CurrentPageKey
        {
            get
            {
                // Reverse lookup from the current page's type to its key: the first matching key
                // wins if several keys share a type, and null results when nothing is shown or the
                // type is unregistered.
                lock (_pagesByKey)
                {
                    if (_navigation?.CurrentPage == null) return null;
                    
                    var pageType = _navigation.CurrentPage.GetType();

                    return _pagesByKey.ContainsValue(pageType)
                        ? _pagesByKey.First(p => p.Value == pageType).Key
                        : null;
                }
            }
        }

        public async Task GoBackAsync()
        {
            await _navigation.PopAsync();
        }

        public async Task NavigateToAsync(string pageKey)
        {
            await NavigateToAsync(pageKey, null);
        }

        public void UpdateVisitedScreens(string pageKey)
        {
            // Every PageKeyIDs entry whose value equals the key is added to VisitedScreens, and
            // the first one becomes CurrentScreen; an unknown key changes nothing.
            var currentScreen = Constants.PageKeyIDs.Where(pk => pk.Value == pageKey).ToList();
            if (currentScreen.Count > 0)
            {
                StartServiceManager.Instance.CurrentScreen = currentScreen.First().Key;

                foreach (var screen in currentScreen)
                    StartServiceManager.Instance.VisitedScreens.Add(screen.Key);
            }
        }

        public int GetPageNumberForKey(string pageKey)
        {
            // First throws InvalidOperationException when no entry has this key as its value.
            return Constants.PageKeyIDs.Where(pk => pk.Value == pageKey).ToList().First().Key;
        }

        public static bool IsPageExistOnMobile(int pageKey)
        {
            if (Constants.PageKeyIDs.Where(pk => pk.Key == pageKey).ToList().Count > 0) return true;
            return false;
        }

        public async Task NavigateToAsync(Page page)
        {
            // Ignores null and ignores the page that is already on top.
            if (page == null || _navigation.CurrentPage == page) return;

            await _navigation.PushAsync(page);
        }

        public async Task NavigateToAsync(string pageKey, object parameter)
        {
            // Returns early when the target is already current, which keeps a duplicate of the
            // same page off the top.
            if (CurrentPageKey == pageKey) return;

            // Visited screens are recorded before any checks, so even an unregistered key updates
            // them.
            UpdateVisitedScreens(pageKey);
            // OutagesPage reuses the single App.OutagesPage instance. The first copy already in
            // the stack is removed so that instance is not present twice, and then it is pushed;
            // parameter is ignored here.
            if (pageKey == nameof(OutagesPage))
            {
                try
                {
                    foreach (var page in _navigation.Navigation.NavigationStack)
                    {
                        if (page.GetType().Name != nameof(OutagesPage)) continue;

                        _navigation.Navigation.RemovePage(page);
                        // Breaking right after the removal stops the foreach from continuing over
                        // the collection it just changed.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    App.Telemetry.Error(ex, GetType(), "NavigateToAsync");
                }
                
                await _navigation.PushAsync(App.OutagesPage);
                return;
            }
            
            await _navigationLock.WaitAsync();
            try
            {
                if (_pagesByKey.ContainsKey(pageKey))
                {
                    try
                    {
                        // Navigating to the root's type removes every page above index 0 except
                        // pages of the key's type or the current type, then pops. For example
                        // [Landing, A, B, Map(current)] becomes [Landing, Map] and then [Landing].
                        if (pageKey == NavigationPage.RootPage.GetType().Name)
                        {
                            for (int i = _navigation.Navigation.NavigationStack.Count - 1; i > 0; i--)
                            {
                                if (_navigation.Navigation.NavigationStack[i]
                                        .GetType().Name
                                        != pageKey && _navigation.Navigation.NavigationStack[i].GetType().Name != CurrentPageKey
                                    ) //please dont remove the CurrentPageKey check as the popup may be raised from OurageMap which returns onto the MapPage
                                {
                                    _navigation.Navigation.RemovePage(_navigation.Navigation.NavigationStack[i]);
                                }
                            }
                                                       
                            // The parameter is stored before popping so the landing view model
                            // already holds the destination when it reappears.
                            UpdateParametersWhileNavigatingtoRootPage(pageKey, parameter);
                            await _navigation.PopAsync();
                            return;
                        }

                        // For other pages, the first existing instance of the target type is
                        // removed so that the pushed page is the only copy.
                        foreach (var page in _navigation.Navigation.NavigationStack)
                        {
                            if (page.GetType().Name != pageKey) continue;

                            _navigation.Navigation.RemovePage(page);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Telemetry.Error(ex, GetType(), "NavigateToAsync");
                    }

                    Type type = _pagesByKey[pageKey];
                    ConstructorInfo constructor = null;
                    object[] parameters = null;

                    if (parameter == null)
                    {
                        // All() is true for an empty parameter list, so a parameterless
                        // constructor qualifies; optional parameters receive their declared
                        // defaults.
                        constructor = type.GetTypeInfo().DeclaredConstructors.FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
                        parameters = constructor?.GetParameters().Select(p => p.DefaultValue).ToArray();
                    }
                    else
                    {
                        // Needs a one-argument constructor whose type exactly equals the
                        // parameter's runtime type; a base-class or interface parameter type does
                        // not match.
                        constructor = type.GetTypeInfo()
                            .DeclaredConstructors.FirstOrDefault(
                                c =>
                                {
                                    var p = c.GetParameters();
                                    return p.Count() == 1 && p[0].ParameterType == parameter.GetType();
                                });

                        parameters = new object[]
                        {
                        parameter
                        };
                    }

                    if (constructor == null)
                    {
                        // This and the unknown-key ArgumentException are caught below and only
                        // logged, so the caller sees no navigation rather than an exception.
                        throw new InvalidOperationException(
                            "No suitable constructor found for page " + pageKey);
                    }

                    var newPage = constructor.Invoke(parameters) as Page;
                    await _navigation.PushAsync(newPage);
                }
                else
                {
                    throw new ArgumentException(
                        $"No such page: {pageKey}. Did you forget to call NavigationService.Configure?",
                        nameof(pageKey));
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "NavigateToAsync");
            }
            finally
            {
                // Released in finally so a failed navigation does not block later ones.
                _navigationLock.Release();
            }
        }

        /// <summary>
        /// Registering an existing key replaces its type.
        /// </summary>
        public void Configure(string pageKey, Type pageType)
        {
            lock (_pagesByKey)
            {
                if (_pagesByKey.ContainsKey(pageKey))
                {
                    _pagesByKey[pageKey] = pageType;
                }
                else
                {
                    _pagesByKey.Add(pageKey, pageType);
                }
            }
        }
        
        public void Initialize(CustomNavigationView navigation)
        {
            _navigation = navigation;
            // The app resources must contain GlobalDarkGreen as a Color, or the lookup or cast
            // fails.
            _navigation.BarBackgroundColor = (Color) Application.Current.Resources["GlobalDarkGreen"];
        }

        public NavigationPage NavigationPage => _navigation;

        /// <summary>
        /// Returns null for an unregistered key.
        /// </summary>
        public Type GetTypeFromKey(string pageKey)
        {
            if (_pagesByKey.ContainsKey(pageKey))
                return _pagesByKey[pageKey];
            return null;
        }

        public async Task NavigateToLandingPage()
        {
            try
            {
                // If the root is already a LandingPage, pop to it. Otherwise every page but the
                // current one is cleared, a new LandingPage is inserted beneath it as root, and
                // NavigateToAsync takes its root-page path to pop back. For example [Home, A, C]
                // becomes [C], then [Landing, C], then [Landing].
                if (NavigationPage.RootPage.GetType() == GetTypeFromKey(nameof(LandingPage)))
                {
                    await NavigationPage.Navigation.PopToRootAsync();
                }
                else
                {
                    #region Remove Multiple pages
                    ClearStackWhileSignoutForRememberMeFlow();
                    UpdateRootPageForLogOut();
                    // Captured before navigating because CurrentPageKey reports LandingPage
                    // afterwards.
                    var currentPageKey = CurrentPageKey;
                    await NavigateToAsync(nameof(LandingPage));
                    RemovePageFromStackBasedOnPageKey(currentPageKey);
                }

                #endregion
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "NavigateToLandingPage");
            }
        }

        /// <summary>
        /// Clears the back navigation till the page key that is passed in. Used for single sign ON pages.
        /// </summary>
        /// <param name="pageKey"></param>
        public async Task ClearSSTFlowStack(string pageKey)
        {
            try
            {
                // Walks from the top down, collecting pages above the nearest page of pageKey's
                // type and skipping pages of the current type. Only when that page exists are the
                // collected pages removed and the current page popped without animation. For
                // example [Login, A, B, C(current)] becomes [Login, C] and then [Login].
                var listPageTypes = new List<Page>();
                var navStack = NavigationPage.Navigation.NavigationStack.ToList();
                navStack.Reverse();
                var foundPageKey = false;
                foreach (var page in navStack)
                {
                    if (page.GetType() == GetTypeFromKey(pageKey)) //Matching page key found
                    {
                        foundPageKey = true;
                        break;
                    }

                    if (page.GetType() != GetTypeFromKey(CurrentPageKey)) listPageTypes.Add(page);
                }

                if (foundPageKey)
                {
                    foreach (var page in listPageTypes)
                    {
                        NavigationPage.Navigation.RemovePage(page);
                    }

                    await NavigationPage.Navigation.PopAsync(false);
                }
            }
            catch (Exception ex) 
            {
                App.Telemetry.Error(ex, GetType(), "ClearSSTFlowStack");
            }
        }

        //there are two page key's of landingpage in the backstack , one is that of the landing page and another is home page should only be updated.
        public void UpdateForLoggedIn()
        {
            try
            {
                // First throws InvalidOperationException when the stack has no LandingPage, which
                // the catch logs. The bottom-most LandingPage is replaced in place by a new
                // HomePage.
                var rootPage = NavigationPage.Navigation.NavigationStack.First(x =>
                    x.GetType() == GetTypeFromKey("LandingPage")); //first occurance
                if (rootPage != null)
                {
                    NavigationPage.Navigation.InsertPageBefore(new HomePage(), rootPage);
                    NavigationPage.Navigation.RemovePage(rootPage);
                }
            }
            catch (InvalidOperationException ex)
            {
                App.Telemetry.Error("Unauthenticated Home Page not found in stack, to update rootpage ", ex, GetType(), "UpdateForLoggedIn");
            }
            
        }
        
        public void SendForEmailVerification()
        {
            try
            {
                // Same in-place swap as UpdateForLoggedIn, but with a new EmailVerification page.
                var rootPage = NavigationPage.Navigation.NavigationStack.First(x =>
                    x.GetType() == GetTypeFromKey("LandingPage")); //first occurance
                if (rootPage != null)
                {
                    NavigationPage.Navigation.InsertPageBefore(new EmailVerification(), rootPage);
                    NavigationPage.Navigation.RemovePage(rootPage);
                }
            }
            catch (InvalidOperationException ex)
            {
                App.Telemetry.Error("Unauthenticated Email Verification Page not found in stack, to update rootpage ", ex, GetType(), "SendForEmailVerification");
            }
        }

        public void UpdateRootPageForLogOut()
        {
            // The new LandingPage becomes the root, and the old root stays in the stack above it.
            var rootPage = NavigationPage.RootPage;
            if (rootPage != null)
            {
                NavigationPage.Navigation.InsertPageBefore(new LandingPage(), rootPage);
            }
        }

        /// <summary>
        /// Clears the back navigation till the page key that is passed in. Used for single sign ON pages.
        /// </summary>
        /// <param name="pageKey"></param>
        public void ClearSSTFlowStackExceptCurrentPage(string pageKey)
        {
            try
            {
                // Same collection as ClearSSTFlowStack but without the final pop, leaving the
                // current page directly above the pageKey page.
                var listPageTypes = new List<Page>();
                var navStack = NavigationPage.Navigation.NavigationStack.ToList();
                navStack.Reverse();
                var foundPageKey = false;
                foreach (var page in navStack)
                {
                    if (page.GetType() == GetTypeFromKey(pageKey))
                    {
                        foundPageKey = true;
                        break;
                    }

                    if (page.GetType() != GetTypeFromKey(CurrentPageKey)) listPageTypes.Add(page);
                }

                if (foundPageKey)
                {
                    foreach (var page in listPageTypes)
                    {
                        NavigationPage.Navigation.RemovePage(page);
                    }
                }
            }
            catch (Exception ex) 
            {
                App.Telemetry.Error(ex, GetType(), "ClearSSTFlowStackExceptCurrentPage");
            }
        }

        public void RemovePageFromStackBasedOnPageKey(string pageKey)
        {
            // Removes only the topmost page of pageKey's type, unless its type name matches the
            // current page.
            var navStack = NavigationPage.Navigation.NavigationStack.ToList();
            navStack.Reverse();
            foreach (var page in navStack)
            {
                if (page.GetType() == GetTypeFromKey(pageKey) && IsCurrentPage(page) == false)
                {
                    NavigationPage.Navigation.RemovePage(page);
                    return;
                }
            }
        }

        public void ClearStackWhileSignoutForRememberMeFlow()
        {
            // Counting down keeps removals from shifting indices not yet visited; index 0 is
            // included, so the root goes too unless it has the current page's type.
            for (int i = _navigation.Navigation.NavigationStack.Count - 1; i >= 0; i--)
            {
                if (_navigation.Navigation.NavigationStack[i]
                        .GetType().Name
                    != CurrentPageKey)
                {
                    _navigation.Navigation.RemovePage(_navigation.Navigation.NavigationStack[i]);
                }
            }
        }

        public async Task PopToPage(string pageKey)
        {
            try
            {
                // Goes back to the topmost page named pageKey: non-current pages between it and
                // the top are removed, then the current page is popped. For example [A, P, B,
                // C(current)] becomes [A, P, C] and then [A, P]. If the name is not in the stack,
                // nothing changes.
                var index = _navigation.Navigation.NavigationStack.ToList().FindLastIndex((p1 => p1.GetType().Name == pageKey));
                if (index < 0 || index > int.MaxValue) return; // not found
                for (int i = _navigation.Navigation.NavigationStack.Count - 1; i > index; i--)
                {
                    if (_navigation.Navigation.NavigationStack[i]
                            .GetType().Name
                        != CurrentPageKey)
                    {
                        _navigation.Navigation.RemovePage(_navigation.Navigation.NavigationStack[i]);
                    }
                }
                await _navigation.PopAsync();
            }
            catch (Exception)
            {
                //IGNORE
            }
        }

        private bool IsCurrentPage(Page page)
        {
            return page.GetType().Name == CurrentPageKey;
        }

        private void UpdateParametersWhileNavigatingtoRootPage(string pageKey,object parameter)
        {
            try
            {
                if (pageKey == nameof(LandingPage))
                {
                    // Only LandingPage uses the parameter, as a destination string; a non-string
                    // parameter stores null.
                    var parameterKey = parameter as string;
                    App.Locator.LandingViewModel.DestinationPage = parameterKey;
                }
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, GetType(), "UpdateParametersWhileNavigatingtoRootPage");
            }
        }
        
        /// <summary>
        /// Unlike NavigateToAsync, a null parameter requires a truly parameterless constructor, no
        /// lock is taken, and exceptions reach the caller.
        /// </summary>
        public async Task ShowModalPageAsync(string pageKey, object parameter, bool animated = true)
        {
            try
            {
                if (_pagesByKey.ContainsKey(pageKey))
                {
                    Type type = _pagesByKey[pageKey];
                    ConstructorInfo constructor = null;
                    object[] parameters = null;

                    if (parameter == null)
                    {
                        constructor = type.GetTypeInfo().DeclaredConstructors.FirstOrDefault(c => !c.GetParameters().Any());

                        parameters = new object[] { };
                    }
                    else
                    {
                        constructor = type.GetTypeInfo()
                            .DeclaredConstructors.FirstOrDefault(
                                c =>
                                c.GetParameters().Count() == 1
                                && c.GetParameters()[0].ParameterType == parameter.GetType());

                        parameters = new[] { parameter };
                    }

                    var page = constructor.Invoke(parameters) as Page;

                    if (NavigationPage != null)
                    {
                        // The modal push is queued to the main thread and not awaited, so the
                        // returned task can complete before the page appears.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await NavigationPage.Navigation.PushModalAsync(page, animated);
                        });
                    }
                    else
                    {
                        throw new NullReferenceException("there is no navigation page present, please check your page architecture and make sure you have called the Initialize Method before.");
                    }
                }
                else
                {
                    throw new ArgumentException(
                        "No page found with key: " + pageKey + ". Did you forget to call the Configure method?",
                        "pageKey");
                }
            }
            finally
            {
                await Task.FromResult(0);
            }
            
        }
    }
}

using Nancy;
using Nancy.TinyIoc;

namespace Phonebar.Utils
{
    /// <summary>
    /// Registers the logged-in user, so that the web service module is built with it.
    /// </summary>
    public class WebServiceBootstrapper : DefaultNancyBootstrapper
    {
        private readonly PhoneBar.Model.User _userInformation;

        public WebServiceBootstrapper(PhoneBar.Model.User userInformation)
        {
            _userInformation = userInformation;
        }

        protected override void ConfigureApplicationContainer(TinyIoCContainer container)
        {
            base.ConfigureApplicationContainer(container);
            container.Register(_userInformation);
        }
    }
}

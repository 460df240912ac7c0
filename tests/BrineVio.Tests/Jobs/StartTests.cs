using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Jobs
{
    /// <summary>The app started as the README starts it: the first page depends on a stored login.</summary>
    public class StartTests
    {
        [Fact]
        public void NewUserSeesTheLoginPage()
        {
            var screens = new AppSession().Run();

            Assert.Contains("(LoginPage)", screens[0]);
            Assert.Contains("button: Anmelden", screens[0]);
        }

        [Fact]
        public void StoredUserSeesTheProjectList()
        {
            var screens = new AppSession().StoreLogin().Run();

            Assert.Contains("(ProjectListPage)", screens[0]);
        }
    }
}

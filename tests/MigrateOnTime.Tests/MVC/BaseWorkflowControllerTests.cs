/*
 * Drives a two-step workflow controller through next, previous, out-of-range and failing-loader
 * cases. A test subclass renders each view as an "action:model" string, so every step can be
 * compared as text. The controller keeps its position under "step" in an InMemoryRepository, and
 * the first step's loader reads "mvc.fail" from the same store, so the constructor clears both
 * keys before every test.
 */
using System;
using System.Collections.Generic;
using MigrateOnTime.MVC.Controllers;
using MigrateOnTime.Utility.Repository;
using Xunit;

namespace MigrateOnTime.Tests.MVC
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so they do not race on the
    /// repository's keys.
    /// </summary>
    [Collection("InMemoryRepository")]
    public class BaseWorkflowControllerTests
    {
        private readonly IRepository repository = new InMemoryRepository();

        public BaseWorkflowControllerTests()
        {
            // "step" is the controller's own key in the shared store; "mvc.fail" makes the loader throw.
            repository.Delete<int>("step");
            repository.Delete<string>("mvc.fail");
        }

        [Fact]
        public void NextAndPrev_ClampToTheStepsAndLoadOnlyWithoutData()
        {
            var workflow = new Workflow(repository);

            Assert.Equal("One:loaded", workflow.NextStep());
            Assert.Equal("Two:given", workflow.NextStep("given"));
            Assert.Equal("Two:", workflow.NextStep());
            Assert.Equal("One:given", workflow.PrevStep("given"));
            Assert.Equal("One:loaded", workflow.PrevStep());
            Assert.Equal(1, repository.Get<int>("step"));
        }

        [Fact]
        public void Step_OutOfRange_GivesTheErrorView()
        {
            var workflow = new Workflow(repository) { At = 3 };

            Assert.Equal("Error:Unable to process step 3.", workflow.Step());
        }

        [Fact]
        public void Step_WhenTheLoaderThrows_SavesZeroSoTheNextMoveStartsOver()
        {
            var workflow = new Workflow(repository);
            repository.Save("mvc.fail", "yes");

            Assert.Throws<InvalidOperationException>(() => workflow.NextStep());
            Assert.Equal(0, repository.Get<int>("step"));
            Assert.Equal("One:given", workflow.NextStep("given"));
            repository.Delete<string>("mvc.fail");
        }

        private class Workflow : BaseWorkflowController<string>
        {
            public Workflow(IRepository repository)
                : base(repository)
            {
            }

            /// <summary>
            /// Writes the protected step field directly, so a test can place the controller past
            /// its two steps without navigating there.
            /// </summary>
            public int At { set { step = value; } }

            /// <summary>
            /// Step One loads "loaded" unless "mvc.fail" is set, in which case it throws. Step Two
            /// has no loader, so without data its view gets a null model and renders as "Two:".
            /// </summary>
            protected override IList<KeyValuePair<string, Func<IDataController, dynamic>>> SetupWorkflowSteps()
            {
                return new List<KeyValuePair<string, Func<IDataController, dynamic>>>
                {
                    new KeyValuePair<string, Func<IDataController, dynamic>>("One", c => c.Get<string>("mvc.fail") == null ? "loaded" : throw new InvalidOperationException()),
                    new KeyValuePair<string, Func<IDataController, dynamic>>("Two", null)
                };
            }

            public override string View(object model = null) { return null; }
            /// <summary>
            /// Only this overload is compared in the tests: the action name, a colon, then the
            /// model.
            /// </summary>
            public override string View(string action, object model = null) { return action + ":" + model; }
            public override string BaseView(object model = null) { return null; }
            public override string ErrorView() { return "Error:" + ErrorMessage; }
            public override void Authenticate(string name, string token) { }
            public override void SignOut() { }
        }
    }
}

/*
 * Drives the Bixby singleton end to end through the stubbed service. Each test registers handlers
 * on Bixby.Instance, sends requests with Service, and reads the answers back with GetAnswer; a
 * request number of 0 means no handler took the request. xunit builds a new class object for each
 * test and calls Dispose after it, so each test starts with nothing registered. The last theory
 * checks how error codes become exceptions and messages.
 */
using System;
using Tizen.Applications;
using Tizen.Bixby.Stubs;
using Xunit;

namespace Tizen.Bixby.Tests
{
    // The tests share one service, and xunit runs the tests of one class one at a time.
    public class BixbyTests : IDisposable
    {
        /// <summary>
        /// Read when each test's class object is built, so it follows the previous test's Dispose.
        /// </summary>
        private readonly Bixby bixby = Bixby.Instance;

        /// <summary>
        /// Unregisters whatever the finished test registered, so no handler reaches the next test.
        /// </summary>
        public void Dispose()
        {
            bixby.Dispose();
        }

        /// <summary>
        /// Returns the request number, which is 0 when actionId has no handler.
        /// </summary>
        private static int SendAction(string actionId, string value)
        {
            var parameters = new Bundle();
            parameters.AddItem("value", value);
            return Service.SendActionRequest(actionId, parameters.SafeBundleHandle);
        }

        /// <summary>
        /// Answers inside the handler, so GetAnswer has the answer as soon as the send returns.
        /// </summary>
        private void AnswerWithValue(object sender, ActionRequestEventArgs e)
        {
            bixby.CompleteExecutionRequestHandler(e.ActionHandlerKey, e.Parameters.GetItem("value"));
        }

        [Fact]
        public void Instance_InitializesOnceAndStaysTheSame()
        {
            // Until Dispose, Instance keeps returning the same object.
            Assert.Same(bixby, Bixby.Instance);
            bixby.ApplicationStateRequestedEventHandler = (s, e) => bixby.CompleteApplicationStateRequestHandler(e.AppStateHandlerKey, "ready");
            Assert.Equal("ready", Service.GetAnswer(Service.SendStateRequest()));
        }

        [Fact]
        public void AppState_AnsweredInHandlerOrLater_ReplacedAndCleared()
        {
            int firstCalls = 0, laterKey = 0;
            bixby.ApplicationStateRequestedEventHandler = (s, e) =>
            {
                firstCalls++;
                bixby.CompleteApplicationStateRequestHandler(e.AppStateHandlerKey, "in handler");
            };
            Assert.Equal("in handler", Service.GetAnswer(Service.SendStateRequest()));

            // Assignment replaces the first handler rather than adding to it; the firstCalls count
            // of 1 below shows it no longer runs.
            bixby.ApplicationStateRequestedEventHandler = (s, e) => laterKey = e.AppStateHandlerKey;
            int request = Service.SendStateRequest();
            // The handler only keeps the key, so the request stays unanswered until it is
            // completed later.
            Assert.Null(Service.GetAnswer(request));
            bixby.CompleteApplicationStateRequestHandler(laterKey, "later");
            Assert.Equal("later", Service.GetAnswer(request));
            Assert.Equal(1, firstCalls);

            // Null unregisters, and the service then gets 0 for its request.
            bixby.ApplicationStateRequestedEventHandler = null;
            Assert.Equal(0, Service.SendStateRequest());
        }

        [Fact]
        public void Actions_ReachTheirOwnHandler_AndNullUnregisters()
        {
            string otherName = null;
            bixby.ActionExecutionRequestedEventHandler["first"] = AnswerWithValue;
            bixby.ActionExecutionRequestedEventHandler["second"] = (s, e) =>
            {
                otherName = "second";
                bixby.CompleteExecutionRequestHandler(e.ActionHandlerKey, e.Parameters.GetItem("value") + "!");
            };

            Assert.Equal("one", Service.GetAnswer(SendAction("first", "one")));
            Assert.Equal("two!", Service.GetAnswer(SendAction("second", "two")));
            Assert.Equal("second", otherName);

            // Null removes only the handler for "second"; "first" still answers below.
            bixby.ActionExecutionRequestedEventHandler["second"] = null;
            Assert.Equal(0, SendAction("second", "two"));
            Assert.Equal("three", Service.GetAnswer(SendAction("first", "three")));
        }

        [Fact]
        public void Dispose_UnregistersAll_AndInstanceStartsAfresh()
        {
            bixby.ApplicationStateRequestedEventHandler = (s, e) => { };
            bixby.ActionExecutionRequestedEventHandler["first"] = AnswerWithValue;

            // For the test to pass, the class Dispose must not throw when it disposes this object
            // a second time.
            bixby.Dispose();

            Assert.Equal(0, Service.SendStateRequest());
            Assert.Equal(0, SendAction("first", "one"));
            var fresh = Bixby.Instance;
            // After Dispose, Instance gives a new object, which this test must dispose itself.
            Assert.NotSame(bixby, fresh);
            fresh.ActionExecutionRequestedEventHandler["first"] = (s, e) => fresh.CompleteExecutionRequestHandler(e.ActionHandlerKey, "fresh");
            Assert.Equal("fresh", Service.GetAnswer(SendAction("first", "one")));
            fresh.Dispose();
        }

        [Fact]
        public void NullAnswers_Throw()
        {
            int stateKey = 0, actionKey = 0;
            // Both handlers only keep their keys, so the null answers are given outside the
            // handlers.
            bixby.ApplicationStateRequestedEventHandler = (s, e) => stateKey = e.AppStateHandlerKey;
            bixby.ActionExecutionRequestedEventHandler["first"] = (s, e) => actionKey = e.ActionHandlerKey;
            Service.SendStateRequest();
            SendAction("first", "one");

            var stateError = Assert.Throws<ArgumentException>(() => bixby.CompleteApplicationStateRequestHandler(stateKey, null));
            // The message is the given text, then ", err: ", then the error code's name.
            Assert.Equal("Response string for application state request can not be null, err: InvalidParameter", stateError.Message);
            Assert.Throws<ArgumentException>(() => bixby.CompleteExecutionRequestHandler(actionKey, null));
        }

        [Fact]
        public void ActionNames_EmptyOrRegisteredTwice_Throw()
        {
            Assert.Throws<ArgumentException>(() => bixby.ActionExecutionRequestedEventHandler[""] = AnswerWithValue);
            bixby.ActionExecutionRequestedEventHandler["first"] = AnswerWithValue;
            // A second handler for a name that already has one is refused.
            Assert.Throws<ArgumentException>(() => bixby.ActionExecutionRequestedEventHandler["first"] = AnswerWithValue);
        }

        /// <summary>
        /// Two codes, InvalidState and AlreadyInProgress, both give InvalidOperationException.
        /// </summary>
        [Theory]
        [InlineData(Interop.ErrorCode.InvalidState, typeof(InvalidOperationException))]
        [InlineData(Interop.ErrorCode.InvalidParameter, typeof(ArgumentException))]
        [InlineData(Interop.ErrorCode.OutOfMemory, typeof(OutOfMemoryException))]
        [InlineData(Interop.ErrorCode.PermissionDenied, typeof(UnauthorizedAccessException))]
        [InlineData(Interop.ErrorCode.AlreadyInProgress, typeof(InvalidOperationException))]
        [InlineData(Interop.ErrorCode.NotSupported, typeof(NotSupportedException))]
        internal void ErrorCodes_MapToExceptions(Interop.ErrorCode code, Type expected)
        {
            // For InvalidState, the message is "Failed, err: InvalidState".
            var error = Assert.Throws(expected, () => code.ThrowIfFailed("Failed"));
            Assert.Equal("Failed, err: " + code, error.Message);
        }
    }
}

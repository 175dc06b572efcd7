// Stand-in for UnityEngine.TestTools.UnityTestAttribute (Unity Test Framework): an IEnumerator test run as a coroutine on the simulated frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : CombiningStrategyAttribute, ITestBuilder, IImplyFixture, IWrapTestMethod
    {
        public UnityTestAttribute() : base(new CombinatorialStrategy(), new ParameterDataSourceProvider()) { }

        // Simulated seconds a test may run before it fails (Unity's default timeout is 180 s).
        public const float TimeoutSeconds = 180f;

        // Deriving from CombiningStrategyAttribute keeps NUnit from adding its own builder for [Values] parameters.
        IEnumerable<TestMethod> ITestBuilder.BuildFrom(IMethodInfo method, Test suite)
        {
            var parameters = method.GetParameters();
            IEnumerable<ITestCaseData> cases = new[] { new TestCaseParameters(new object[0]) };
            if (parameters.Length > 0)
            {
                var provider = new ParameterDataSourceProvider();
                cases = new CombinatorialStrategy().GetTestCases(parameters.Select(p => (IEnumerable)provider.GetDataFor(p).Cast<object>().ToList()).ToArray());
            }
            var builder = new NUnitTestCaseBuilder();
            foreach (var data in cases)
            {
                // An expected result keeps NUnit from rejecting the non-void method; the command below ignores it.
                var parms = new TestCaseParameters(data) { ExpectedResult = null };
                var test = builder.BuildTestMethod(method, suite, parms);
                parms.HasExpectedResult = false;
                yield return test;
            }
        }

        public TestCommand Wrap(TestCommand command)
        {
            return new EnumeratorTestCommand(command.Test);
        }
    }

    internal class EnumeratorTestCommand : TestCommand
    {
        public EnumeratorTestCommand(Test test) : base(test) { }

        public override TestResult Execute(TestExecutionContext context)
        {
            var test = (TestMethod)Test;
            LogAssert.BeginTest();
            object returned = null;
            try { returned = test.Method.MethodInfo.Invoke(test.Method.IsStatic ? null : context.TestObject, test.Arguments); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            if (returned is IEnumerator enumerator) TestRunner.Run(enumerator);
            LogAssert.EndTest();
            if (context.CurrentResult.AssertionResults.Count > 0) context.CurrentResult.RecordTestCompletion();
            else context.CurrentResult.SetResult(ResultState.Success);
            return context.CurrentResult;
        }
    }

    // Runs a test enumerator as a coroutine (so every yield instruction waits as in the engine) and runs frames until it ends.
    internal class TestRunner : MonoBehaviour
    {
        public static void Run(IEnumerator test)
        {
            var go = new GameObject("Code-based tests runner");
            DontDestroyOnLoad(go);
            var runner = go.AddComponent<TestRunner>();
            Exception error = null;
            bool done = false;
            try
            {
                runner.StartCoroutine(Guard(test, e => error = e, () => done = true));
                if (!done && error == null) Host.RunUntil(() => done || error != null || runner == null, UnityTestAttribute.TimeoutSeconds);
                if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
                if (!done) Assert.Fail($"The test did not finish within {UnityTestAttribute.TimeoutSeconds} simulated seconds.");
            }
            finally
            {
                if (runner != null) runner.StopAllCoroutines();
                if (go != null) Destroy(go);
            }
        }

        // Steps the enumerator itself so that an exception thrown by the test (or a nested enumerator) fails the test.
        static IEnumerator Guard(IEnumerator routine, Action<Exception> fail, Action done)
        {
            while (true)
            {
                object current;
                try
                {
                    if (!routine.MoveNext()) break;
                    current = routine.Current;
                }
                catch (Exception e)
                {
                    fail(e);
                    yield break;
                }
                if (current is IEnumerator nested)
                {
                    Exception inner = null;
                    yield return Guard(nested, e => inner = e, () => { });
                    if (inner != null)
                    {
                        fail(inner);
                        yield break;
                    }
                }
                else yield return current;
            }
            done();
        }
    }
}

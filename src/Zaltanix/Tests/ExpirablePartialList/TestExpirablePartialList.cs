/*
 * Integration tests for ExpirablePartialUniqueList<int>. The installer binds one
 * ServerTimeController under the id "TEST", and each test injects it and builds a fresh list
 * around it in SetupData, which DoTest then uses. Between them, the tests check creation,
 * addition, removal and time-based expiry. They cover an empty start, unique entries,
 * partial-by-default state, exceptions for duplicate or missing elements, and expiry that
 * SetAsUpdated restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Kernel.Collections;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.controllers;
using NUnit.Framework;
using UnityEngine;
using Zenject;

namespace Zaltanix.Tests.ExpirablePartialList
{
    public class DiExpirablePartialListTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // AsSingle with WithId("TEST") gives one shared instance, resolvable both as
            // ServerTimeController and through its interfaces such as the ITimeProvider injected
            // by the creation test.
            Container.BindAllInterfacesAndSelf<ServerTimeController>().WithId("TEST").To<ServerTimeController>().AsSingle();
        }
    }

    [IntegrationTest.DynamicTest("TestExpirablePartialList")]
    public class TestExpirablePartialListAddition : Test
    {
        [Inject(Id = "TEST")]
        private ServerTimeController _timeProvider;

        private ExpirablePartialUniqueList<int> _expirablePartialUniqueList;

        protected override void SetupData()
        {
            // Sets the reference time on the shared time controller before the list is built.
            _timeProvider.ServerReferenceTime = 0;
            // The second argument is the expiry span in seconds. The expiration test passes 2
            // and then expects about 2 seconds until expiry.
            _expirablePartialUniqueList = new ExpirablePartialUniqueList<int>(_timeProvider, 1);
        }

        protected override void DoTest()
        {
            // After a single Add, Count must be at least 1, the element must not be complete, and
            // it must not be expired.
            _expirablePartialUniqueList.Add(1);

            if (_expirablePartialUniqueList.Count < 1)
            {
                IntegrationTest.Fail("Element not registered in the list as intended.");
                return;
            }

            if (_expirablePartialUniqueList.IsComplete(1))
            {
                IntegrationTest.Fail("Elements are not partial by default.");
                return;
            }

            if (_expirablePartialUniqueList.IsExpired(1))
            {
                IntegrationTest.Fail("Recently added element is already expired when it shouldn't.");
                return;
            }

            // Adding the same value again must throw. The catch accepts any exception type, and
            // reaching the Fail line means nothing was thrown.
            try
            {
                _expirablePartialUniqueList.Add(1);
                IntegrationTest.Fail("Should have thrown exception with duplicate element.");
                return;
            }
            catch (Exception)
            {
            }

            IntegrationTest.Pass();
        }
    }

    [IntegrationTest.DynamicTest("TestExpirablePartialList")]
    public class TestExpirablePartialListCreation : Test
    {
        [Inject(Id = "TEST")]
        private ITimeProvider _timeProvider;

        private ExpirablePartialUniqueList<int> _expirablePartialUniqueList;

        protected override void SetupData()
        {
            // Unlike the other tests, this one leaves ServerReferenceTime as it is, because only
            // Count is checked.
            _expirablePartialUniqueList = new ExpirablePartialUniqueList<int>(_timeProvider, 1);
        }

        protected override void DoTest()
        {
            if (_expirablePartialUniqueList.Count != 0)
                IntegrationTest.Fail();

            IntegrationTest.Pass();
        }
    }

    [IntegrationTest.Timeout(10)]
    [IntegrationTest.DynamicTest("TestExpirablePartialList")]
    public class TestExpirablePartialListExpiration : Test
    {
        [Inject(Id = "TEST")]
        private ServerTimeController _timeProvider;

        /// <summary>
        /// Supplies a fresh register call for each run.
        /// </summary>
        [Inject] private CallUserRegister.Factory _callRegisterFactory;

        private ExpirablePartialUniqueList<int> _expirablePartialUniqueList;

        protected override void SetupData()
        {
            _timeProvider.ServerReferenceTime = 0;
            _expirablePartialUniqueList = new ExpirablePartialUniqueList<int>(_timeProvider, 2);
        }

        protected override void DoTest()
        {
            CallUserRegister callRegister = _callRegisterFactory.Create();
            // The timing checks start only after registration succeeds; a failed registration
            // fails the test instead.
            callRegister.Call((CallBase reply) => { StartCoroutine(CheckExpiration()); },
                (CallBase reply) => { IntegrationTest.Fail("Failed to register user."); });
        }

        /// <summary>
        /// Timeline with a 2 s span: right after Add, the time to expire is at least 2.0; at about
        /// 1 s it is at most 1.0; at 1.5 s the item is not expired; at 2 s and 3 s it is.
        /// SetAsUpdated then restarts the window, and 2.2 s later the item is expired again. The
        /// waits total 5.2 s, within the 10 s timeout.
        /// </summary>
        private IEnumerator CheckExpiration()
        {
            _expirablePartialUniqueList.Add(1);

            var timeToExpire = _expirablePartialUniqueList.CalculateTimeToExpire(1);
            IntegrationTest.Assert(timeToExpire >= 2.0f,
                $"Calculation for time to expire is incorrect. Calculated: {timeToExpire}, expeted: 2.0");
            IntegrationTest.Assert(!_expirablePartialUniqueList.IsExpired(1), "Expired too soon.");

            yield return new WaitForSeconds(1.0f);

            timeToExpire = _expirablePartialUniqueList.CalculateTimeToExpire(1);
            IntegrationTest.Assert(timeToExpire <= 1.0f,
                $"Calculation for time to expire is incorrect. Calculated: {timeToExpire}, expected 1.0");

            yield return new WaitForSeconds(0.5f);
            IntegrationTest.Assert(!_expirablePartialUniqueList.IsExpired(1), "Item should have not expired");

            yield return new WaitForSeconds(0.5f);
            // About 2.0 s after Add, the full span has passed.
            IntegrationTest.Assert(_expirablePartialUniqueList.IsExpired(1), "Item should have expired");

            yield return new WaitForSeconds(1f);
            IntegrationTest.Assert(_expirablePartialUniqueList.IsExpired(1), "Item should have expired");

            // Updating an expired element must make it unexpired at once.
            _expirablePartialUniqueList.SetAsUpdated(1);
            IntegrationTest.Assert(!_expirablePartialUniqueList.IsExpired(1), "Should not be expired just after updating.");

            yield return new WaitForSeconds(2.2f);
            IntegrationTest.Assert(_expirablePartialUniqueList.IsExpired(1), "Should have expired");
            IntegrationTest.Pass();

            yield return null;
        }
    }

    [IntegrationTest.DynamicTest("TestExpirablePartialList")]
    public class TestExpirablePartialListRemoval : Test
    {
        [Inject(Id = "TEST")]
        private ServerTimeController _timeProvider;

        private ExpirablePartialUniqueList<int> _expirablePartialUniqueList;

        protected override void SetupData()
        {
            _timeProvider.ServerReferenceTime = 0;
            _expirablePartialUniqueList = new ExpirablePartialUniqueList<int>(_timeProvider, 1);
        }

        protected override void DoTest()
        {
            // After Add followed by Remove, Count must be back to zero.
            _expirablePartialUniqueList.Add(1);
            _expirablePartialUniqueList.Remove(1);

            if (_expirablePartialUniqueList.Count > 0)
            {
                IntegrationTest.Fail("Element not removed properly.");
                return;
            }

            // Both lookups on a removed element must throw; the catch accepts any exception type.
            try
            {
                bool expired = _expirablePartialUniqueList.IsExpired(1);
                IntegrationTest.Fail("Should have thrown exception for missing element.");
                return;
            }
            catch (Exception)
            {
            }

            try
            {
                bool complete = _expirablePartialUniqueList.IsComplete(1);
                IntegrationTest.Fail("Should have thrown exception for missing element.");
                return;
            }
            catch (Exception)
            {
            }

            IntegrationTest.Pass();
        }
    }
}

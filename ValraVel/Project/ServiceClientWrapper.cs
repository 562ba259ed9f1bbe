/*
 * Carries the service address and retry count and makes the WCF calls to the protection service.
 * GlobalSettings only holds the two values and reports whether a sign-in is running.
 * ServiceClientWrapper counts sign-ins in a static counter shared by all instances and sends every
 * operation through Call. It then maps each reply into the Bo types with the shared mapper.
 */
using System;
using System.ServiceModel;
using System.Threading;
using ValraVel.Bo;
using ValraVel.PublicProtectionService;
using Subscription = ValraVel.Bo.Subscription;
using ProjectShortDetails = ValraVel.Bo.ProjectShortDetails;

namespace ValraVel.Project
{
    /// <summary>
    /// Where the program meets the online protection service, and how often it tries again.
    /// </summary>
    public class GlobalSettings
    {
        private readonly string _serviceAddress;
        private readonly int _retryCount;

        public GlobalSettings(string serviceAddress, int retryCount)
        {
            _serviceAddress = serviceAddress;
            _retryCount = retryCount;
        }

        public string GetServiceAddress()
        {
            return _serviceAddress;
        }

        public int GetRetryCount()
        {
            return _retryCount;
        }

        public bool NowConnectingToService()
        {
            return ServiceClientWrapper.IsSigningIn();
        }
    }

    /// <summary>
    /// Calls the protection service over WCF; a call that fails to get through is tried again up
    /// to the retry count, a refusal (fault) is not.
    /// </summary>
    public class ServiceClientWrapper
    {
        /// <summary>
        /// Number of SignIn calls in progress across all instances and threads, changed only
        /// through Interlocked.
        /// </summary>
        private static int _signInsUnderWay;
        private readonly string _address;
        private readonly int _retryCount;

        public ServiceClientWrapper(string address, int retryCount)
        {
            _address = address;
            _retryCount = retryCount;
        }

        public static bool IsSigningIn()
        {
            return Volatile.Read(ref _signInsUnderWay) > 0;
        }

        public Subscription SignIn(LoginInfo p)
        {
            // Decremented in finally, so the count drops back even when Call throws.
            Interlocked.Increment(ref _signInsUnderWay);
            try
            {
                return MapperProvider.GetMapper().Map<Subscription>(Call(s => s.SignIn(p.Login, p.Password)));
            }
            finally
            {
                Interlocked.Decrement(ref _signInsUnderWay);
            }
        }

        public ProjectShortDetails[] GetAllIProtectableProj(LoginInfo p)
        {
            return MapperProvider.GetMapper().Map<ProjectShortDetails[]>(Call(s => s.GetAllIProtectableProj(p.Login, p.Password)));
        }

        private T Call<T>(Func<IPublicProtectionService, T> p)
        {
            // With a retry count of 2 there are up to three attempts. Errors at attempts 0 and 1
            // are swallowed and the loop goes on, while the error at attempt 2 propagates. A count
            // of 0 or less gives a single attempt.
            for (int attempt = 0; ; attempt++)
            {
                // A new factory is made for each attempt, since an aborted one cannot be opened
                // again.
                var factory = new ChannelFactory<IPublicProtectionService>(new BasicHttpBinding(), new EndpointAddress(_address));
                try
                {
                    T result = p(factory.CreateChannel());
                    factory.Close();
                    return result;
                }
                catch (FaultException)
                {
                    // FaultException derives from CommunicationException, so this clause must stay
                    // before the filtered one or faults would be retried.
                    factory.Abort();
                    throw;
                }
                catch (Exception ex) when ((ex is CommunicationException || ex is TimeoutException) && attempt < _retryCount)
                {
                    factory.Abort();
                }
            }
        }
    }
}

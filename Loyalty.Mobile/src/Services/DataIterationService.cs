/*
 * Runs one-time data steps found by reflection. Each type in this assembly with an
 * IterationAttribute value above the last saved value is resolved from the Autofac scope and, if
 * it implements IIteration, run in turn. The highest value run is then saved, so later calls skip
 * those steps. For example, a saved value of 3 with types marked 2, 4 and 5 runs 4 then 5 and
 * saves 5.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Loyalty.Mobile.Infrastructure.DataIteration;
using Loyalty.Mobile.Infrastructure.DataIteration.Attributes;
using Loyalty.Mobile.Services.Abstract;
using Plugin.Settings.Abstractions;

namespace Loyalty.Mobile.Services
{
    public class DataIterationService : IDataIterationService
    {
        private ILifetimeScope _lifetimeScope;
        private ISettings _settings;

        public DataIterationService(
            ISettings settings,
            ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
            _settings = settings;
        }

        public async Task ApplyAsync()
        {
            var iterations = GetIterations();
            var iterationList = iterations.OrderBy(i => i.iterationValue).ToArray();

            // With nothing pending, the saved value is left as it is.
            if (!iterationList.Any())
                return;
            
            // Runs in ascending iteration value order.
            foreach (var (iteration, _) in iterationList)
            {
                await iteration.IterateAsync();
            }

            // Saves the value of the last item in the list, which is the maximum since the list is
            // sorted; if a step throws, nothing is saved and all run again.
            _settings.AddOrUpdateValue("last_applyed_iteration", iterationList.Last().iterationValue);
        }

        private IEnumerable<(IIteration iteration, int iterationValue)> GetIterations()
        {
            // Defaults to 0 when nothing has been saved, so every attribute value above 0 counts
            // as pending.
            var lastApplyedIteration = _settings
                .GetValueOrDefault("last_applyed_iteration", 0);

            var iterations = typeof(DataIterationService)
                .Assembly
                .GetTypes()
                .Aggregate(new List<(IIteration iteration, int iterationValue)>(), (curr, next) =>
                {
                    // SingleOrDefault throws if a type carries the attribute more than once. Types
                    // without the attribute, or with a value at or below the saved one, are
                    // skipped.
                    if (!(next.GetCustomAttributes(typeof(IterationAttribute), false).SingleOrDefault() is IterationAttribute attr) || attr.Iteration <= lastApplyedIteration)
                        return curr;

                    // Resolved objects that do not implement IIteration are dropped.
                    if (!(_lifetimeScope.Resolve(next) is IIteration iteration))
                        return curr;

                    curr.Add((iteration, attr.Iteration));

                    return curr;
                });

            return iterations;
        }
    }
}

/*
 * Tests the REST helper, the month-paged transaction service, the store update service and the
 * data migrations against real local endpoints. HTTP calls go to a one-shot HttpListener on
 * loopback, and the store and migration tests each run on a new SQLite file. Serve starts the
 * listener and returns its URL with a task that completes with the received request, so a test
 * makes its call first and awaits that task afterwards to inspect the query and headers.
 * StoreService wires the real repositories to fakes that answer from a dictionary keyed by member
 * name, so a test can swap a remote answer between calls.
 */
using AutoMapper;
using Loyalty.Mobile.DAL;
using Loyalty.Mobile.DAL.Repositories;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Infrastructure.Mapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.Services.Transactions;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Stores;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Answers one request on 127.0.0.1 with the given status and body, and hands back the request.
        /// </summary>
        private static (string Url, Task<HttpListenerRequest> Request) Serve(int status, string body, int delayMs = 0)
        {
            // Binding to port 0 makes the OS pick a free port, and the probe is stopped at once so
            // the HttpListener can take that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Only one request is served: the task takes the first context, waits delayMs, writes
            // the status and the UTF-8 body, then stops the listener, so a second call to the same
            // URL finds nothing listening.
            var request = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                await Task.Delay(delayMs);
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                // Write errors are ignored because a client that cancelled has already closed the
                // connection. In the cancel test the token fires at 200 ms and the reply comes
                // after 3000 ms.
                try { await context.Response.OutputStream.WriteAsync(bytes); context.Response.Close(); } catch { }
                listener.Stop();
                return context.Request;
            });
            // The URL has no trailing slash, so callers append paths that start with one.
            return ($"http://127.0.0.1:{port}", request);
        }

        [Fact]
        public async Task HelperBuildsQueryAndHeadersAndReadsJson()
        {
            // ActionType 1 in the body must come back as ActionType.Dialog, and the Cyrillic
            // description checks that the body is decoded as UTF-8.
            var (url, request) = Serve(200, "{\"ActionType\":1,\"Description\":\"Соглашение\"}");
            // Both the null value and the empty string are left out of the query. The plus sign
            // and the space in the phone are percent-encoded, which gives
            // ?phone=%2B998%2090&take=10.
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("phone", "+998 90"),
                new Tuple<string, object>("skip", null),
                new Tuple<string, object>("dtFrom", ""),
                new Tuple<string, object>("take", 10)
            };

            var dto = await RestClientFuncExtensions.WithAuthorization<CardVerificationDTO>((c, u) => c.GetAsync(u),
                $"{url}/api/x", "tok", "brightleaf", parameters, "2.0");

            // The request is awaited after the call, so it is complete. The call with
            // authorization sends a Bearer token, the company in Company and the version in
            // api-version.
            var r = await request;
            Assert.Equal("?phone=%2B998%2090&take=10", r.Url.Query);
            Assert.Equal("Bearer tok", r.Headers["Authorization"]);
            Assert.Equal("brightleaf", r.Headers["Company"]);
            Assert.Equal("2.0", r.Headers["api-version"]);
            Assert.Equal(ActionType.Dialog, dto.ActionType);
            Assert.Equal("Соглашение", dto.Description);
        }

        [Fact]
        public async Task HelperWithoutAuthorizationSendsVersionAndCaptchaToken()
        {
            var (url, request) = Serve(200, "");
            // The captcha token is static state, so it is reset in finally to keep it from leaking
            // into other tests.
            Constants.hCaptchaToken = "captcha";
            try
            {
                var dto = await RestClientFuncExtensions.WithoutAuthorization<VerificationCodeDTO>((c, u) => c.GetAsync(u),
                    $"{url}/mobile/login", "brightleaf", "1.2.3");
                // An empty body deserialises to null rather than throwing.
                Assert.Null(dto);
            }
            finally
            {
                Constants.hCaptchaToken = string.Empty;
            }

            var r = await request;
            // Without authorization, the version travels in a Version header instead of
            // api-version, and the captcha token travels in Request-Token.
            Assert.Null(r.Headers["Authorization"]);
            Assert.Equal("1.2.3", r.Headers["Version"]);
            Assert.Equal("captcha", r.Headers["Request-Token"]);
        }

        [Fact]
        public async Task HelperTurnsAnErrorBodyIntoLoyaltyException()
        {
            // A 400 body carrying loyalty-code becomes a LoyaltyException with that code and the
            // server's Message. The non-generic overload is used because no result is expected.
            var (url, _) = Serve(400, "{\"loyalty-code\":7,\"Message\":\"Неверный проверочный код\"}");

            var ex = await Assert.ThrowsAsync<LoyaltyException>(() =>
                RestClientFuncExtensions.WithAuthorization((c, u) => c.GetAsync(u), $"{url}/api/x", "tok", "brightleaf"));

            Assert.Equal(7, ex.LoyaltyCode);
            Assert.Equal("Неверный проверочный код", ex.Message);
        }

        [Fact]
        public async Task HelperMapsNotFoundWithALatinMessageToAPlainException()
        {
            // This pins only two things for a 404 with this body: the error does not become a
            // LoyaltyException, and the server's text is not passed on as the message.
            var (url, _) = Serve(404, "{\"Message\":\"Not found\"}");

            var ex = await Assert.ThrowsAnyAsync<Exception>(() =>
                RestClientFuncExtensions.WithAuthorization<CardDTO>((c, u) => c.GetAsync(u), $"{url}/api/x", "tok", "brightleaf"));

            Assert.IsNotType<LoyaltyException>(ex);
            Assert.NotEqual("Not found", ex.Message);
        }

        [Fact]
        public async Task HelperTurnsACancelIntoOperationCanceledByUserException()
        {
            // The server holds its reply for 3000 ms while the token cancels after 200 ms, so the
            // request is cancelled in flight. The helper must wrap that cancellation in
            // OperationCanceledByUserException.
            var (url, _) = Serve(200, "[]", 3000);
            var cts = new CancellationTokenSource(200);

            await Assert.ThrowsAsync<OperationCanceledByUserException>(() =>
                RestClientFuncExtensions.WithAuthorization<IEnumerable<CardDTO>>((c, u) => c.GetAsync(u, cts.Token),
                    $"{url}/api/x", "tok", "brightleaf"));
        }

        /// <summary>
        /// A minimal transaction item that carries the int it was mapped from.
        /// </summary>
        private class Item : ITransactionItem
        {
            public int Value { get; set; }
        }

        /// <summary>
        /// Serves groups of a month from a fixed list, ten at a time, as the server pages them.
        /// </summary>
        private class ListTransactionService : TransactionService<int, Item>
        {
            /// <summary>
            /// Records the groupsLoaded value of each fetch, in call order, to check which pages
            /// were asked for.
            /// </summary>
            public List<int> Requested { get; } = new List<int>();

            /// <summary>
            /// The four base arguments are null, and the fetch delegate is replaced so pages come
            /// from a range of count ints. With count 15, group 0 gives 0 to 9 and group 1 gives 10
            /// to 14.
            /// </summary>
            public ListTransactionService(int count) : base(null, null, null, null)
            {
                _getPrevGroupDescFunc = (month, groupsLoaded, token) =>
                {
                    Requested.Add(groupsLoaded);
                    return Task.FromResult(Enumerable.Range(0, count).Skip(groupsLoaded * 10).Take(10));
                };
            }

            protected override IEnumerable<Item> GetCustomizedMap(IEnumerable<int> dtoCollection, IEnumerable<ITransactionItem> items)
            {
                // Wraps each int in an Item and does not consult the items already loaded.
                return dtoCollection.Select(x => new Item { Value = x });
            }
        }

        [Fact]
        public async Task TransactionServiceLoadsAMonthGroupByGroupUntilAShortGroup()
        {
            var service = new ListTransactionService(15);
            // A mid-month date is used, and the later check against the first of March shows that
            // loaded data is keyed by month, not by day.
            var month = new DateTime(2024, 3, 17);

            Assert.False(service.IsRequested(month));
            await service.GetNextGroupAsync(month, null, CancellationToken.None);
            Assert.True(service.IsRequested(new DateTime(2024, 3, 1)));
            // A full group of ten means more may follow, so the month is not complete yet.
            Assert.False(service.IsCompletelyUpdated(month));

            // The second group holds only five items, fewer than ten, which marks the month
            // complete. The two fetches asked for groups 0 and 1.
            await service.GetNextGroupAsync(month, null, CancellationToken.None);
            Assert.True(service.IsCompletelyUpdated(month));
            Assert.Equal(new[] { 0, 1 }, service.Requested);
            Assert.Equal(15, service.GetExisting(month).Count());
            Assert.Empty(service.GetExisting(new DateTime(2024, 4, 1)));

            // Reset drops both the loaded items and the requested flag for the month.
            service.ResetTransactionsForMonth(month);
            Assert.False(service.IsRequested(month));
            Assert.Empty(service.GetExisting(month));
        }

        /// <summary>
        /// Builds the remote answer: one StoreDTO per id, named after that id.
        /// </summary>
        private static Task<IEnumerable<StoreDTO>> Stores(params long[] ids) =>
            Task.FromResult(ids.Select(id => new StoreDTO { ID = id, Name = $"Store {id}" }));

        /// <summary>
        /// The store service over the real repositories on a fresh SQLite file; the remote answers
        /// each call with what <paramref name="remote"/> holds under the method name at that time.
        /// </summary>
        private static (StoreUpdateService Service, List<StoreUpdatedEventArg> Updates) StoreService(
            Dictionary<string, object> remote, IBuildInfoService buildInfo = null)
        {
            // Sets the test Xamarin.Forms platform services, which happens only once per process
            // however many tests call this.
            TestPlatformServices.Install();
            // Each call gets a new file with a GUID name, so no test sees stores left by another.
            var db = Fake<IDbService>.With(new Dictionary<string, object>
            {
                ["Connection"] = new SQLiteConnection(Path.Combine(Path.GetTempPath(), $"stores-{Guid.NewGuid():N}.db"))
            });
            var repository = new StoreRepository(db, new StoreModelUpdater(), new StorePropertyRepository(db), new PresetStorePropertyRepository(db));
            var service = new StoreUpdateService(Fake<IRemoteDataService>.With(remote), Fake<ICustomerProvider>.With(),
                Fake<ILoyaltyCredentialsProvider>.With(new Dictionary<string, object> { ["GetTokenAsync"] = Task.FromResult("tok") }),
                repository, buildInfo, new RemoteProvider());
            // The mapper is built only from StoreProfile, and ShouldMapMethod limits method-based
            // source members to public methods.
            service.Mapper = new MapperConfiguration(cfg =>
            {
                cfg.ShouldMapMethod = m => m.IsPublic;
                cfg.AddProfile(new StoreProfile(null, Fake<ISettingsUpdateService>.With()));
            }).CreateMapper();
            var updates = new List<StoreUpdatedEventArg>();
            // Every StoresUpdated event is kept in order, so tests can count them and inspect the
            // last one.
            service.StoresUpdated += (s, e) => updates.Add(e);
            return (service, updates);
        }

        /// <summary>
        /// Sorts the ids so assertions do not depend on the order in which stores come back.
        /// </summary>
        private static IEnumerable<long?> Ids(IEnumerable<StoreViewModel> stores) => stores.Select(x => x.Id).OrderBy(x => x);

        [Fact]
        public async Task StoresOfAnAreaOrLocalitySyncOnlyThatSliceAndKeepFavourites()
        {
            var remote = new Dictionary<string, object>
            {
                ["GetStoresByAreaAsync"] = Stores(1, 2),
                ["GetStoresByLocalityAsync"] = Stores(3)
            };
            var (service, updates) = StoreService(remote);
            var favouriteChanges = 0;
            service.StoreFavoriteStatusChanged += (s, e) => favouriteChanges++;

            // Seeds area 10 with stores 1 and 2, and locality 20 with store 3.
            await service.GetByAreaAsync(10, false);
            await service.GetByLocalityAsync(20, false);
            // Marking store 1 as a favourite raises StoreFavoriteStatusChanged exactly once.
            service.SetStoreFavoriteStatus(1, true);
            Assert.Equal(1, favouriteChanges);

            // Store 2 disappears from area 10 remotely. Syncing the area keeps store 1 with its
            // favourite flag, drops store 2 locally and leaves locality store 3 alone, which gives
            // 1 and 3 overall.
            remote["GetStoresByAreaAsync"] = Stores(1);
            var area = await service.GetByAreaAsync(10, true);

            Assert.Equal(new long?[] { 1 }, Ids(area));
            Assert.True(area.Single().IsFavorite);
            Assert.Equal(new long?[] { 1 }, Ids(updates.Last().Stores));
            // The event reports only the synced slice and flags it as an update of the same
            // location.
            Assert.True(updates.Last().SameLocationUpdate);
            Assert.Equal(new long?[] { 1, 3 }, Ids(await service.GetAllStoresLocallyAsync()));

            // With the locality emptied remotely, even the call passing false picks up the empty
            // list and deletes store 3.
            remote["GetStoresByLocalityAsync"] = Stores();
            Assert.Empty(await service.GetByLocalityAsync(20, false));
            Assert.Equal(new long?[] { 1 }, Ids(await service.GetAllStoresLocallyAsync()));
        }

        [Fact]
        public async Task StoresByUserLocationSyncTheirAreaAndAllStoresRemotelyReplaceAllWithoutAnEvent()
        {
            var remote = new Dictionary<string, object>
            {
                ["GetStoresByAreaAsync"] = Stores(1),
                ["GetStoresByUserLocationAsync"] = Stores(2),
                ["GetAllStoresAsync"] = Stores(3, 4)
            };
            var (service, updates) = StoreService(remote);

            // Area 10 gives store 1, and the user location with area 11 gives store 2. Both are
            // kept, and each call raises one StoresUpdated, two in all.
            await service.GetByAreaAsync(10, false);
            Assert.Equal(new long?[] { 2 }, Ids(await service.GetByUserLocationAsync(areaId: 11)));
            Assert.Equal(new long?[] { 1, 2 }, Ids(await service.GetAllStoresLocallyAsync()));
            Assert.Equal(2, updates.Count);

            // Fetching all stores remotely replaces the local set, so 1 and 2 become 3 and 4. It
            // raises no event, so the count stays at two.
            Assert.Equal(new long?[] { 3, 4 }, Ids(await service.GetAllStoresRemotelyAsync()));
            Assert.Equal(2, updates.Count);
            Assert.Equal(new long?[] { 3, 4 }, Ids(await service.GetAllStoresLocallyAsync()));
        }

        [Fact]
        public async Task FavouriteAndStaticStoresRaiseStoresUpdated()
        {
            var json = "[{\"ID\":7,\"Name\":\"Центр\",\"Address\":\"ул. Мира, 1\"}]";
            // The bundled resource is a JSON array holding store 7, which
            // GetNonAccountBasedStoresAsync reads and reports through StoresUpdated.
            var buildInfo = Fake<IBuildInfoService>.With(new Dictionary<string, object>
            {
                ["IsResourceExist"] = true,
                ["GetResourceStream"] = new MemoryStream(Encoding.UTF8.GetBytes(json))
            });
            var (service, updates) = StoreService(new Dictionary<string, object> { ["GetAllStoresAsync"] = Stores(1, 2) }, buildInfo);

            // Loading all stores raises the only event so far. The favourite query passing false
            // then returns store 2 without raising another.
            await service.GetAllAsync(false);
            service.SetStoreFavoriteStatus(2, true);
            Assert.Equal(new long?[] { 2 }, Ids(await service.GetFavoriteStoresAsync(false)));
            Assert.Single(updates);
            // Passing true raises StoresUpdated carrying only the favourites.
            await service.GetFavoriteStoresAsync(true);
            Assert.Equal(new long?[] { 2 }, Ids(updates.Last().Stores));

            await service.GetNonAccountBasedStoresAsync();
            // The store from the resource keeps its id and its non-ASCII address.
            var store = updates.Last().Stores.Single();
            Assert.Equal(7, store.Id);
            Assert.Equal("ул. Мира, 1", store.Address);
        }

        [Fact]
        public void MigrationsRunEachMissingVersionAndAFailedOneIsRecordedToo()
        {
            var connection = new SQLiteConnection(Path.Combine(Path.GetTempPath(), $"migrations-{Guid.NewGuid():N}.db"));
            // A database of version 3 whose Stores already has AreaId, so migration 4 fails at its
            // first statement.
            connection.Execute("create table Stores (Id integer primary key, Name varchar, AreaId int)");
            // OneTimeCodes exists so that a later migration can add ErrorCorrectionLevel to it.
            connection.Execute("create table OneTimeCodes (Id integer primary key, Code varchar)");
            var repository = new MigrationRepository(Fake<IDbService>.With(new Dictionary<string, object> { ["Connection"] = connection }));
            // After this, versions 4 to 6 are pending.
            repository.SetMigrationVersion(3);

            // Migration 4 fails, yet the version still ends at 6 and both Uid and
            // ErrorCorrectionLevel are added. So a failed step is recorded as done and does not
            // stop the later ones.
            new DataMigrationService(repository).MigrateToUpToDate();

            Assert.Equal(6, repository.GetCurrentMigrationVersion());
            Assert.Equal(new[] { "Id", "Name", "AreaId", "Uid" }, connection.GetTableInfo("Stores").Select(c => c.Name));
            Assert.Contains(connection.GetTableInfo("OneTimeCodes"), c => c.Name == "ErrorCorrectionLevel");
        }
    }
}

using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// Jobs through the app from its start, signed in as the seeded member: messages, a push,
    /// gifts, coupons, favourite categories and the program's description.
    /// </summary>
    public class JobsMessagesTests
    {
        [Fact]
        public void OpenedMessageIsMarkedReadAndItsDeleteCanBeUndone()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("envelop.png");
            // Mailing 2, which the push test reads too; its deletion is undone so it stays.
            app.WaitFor("Скидки выходного дня");
            app.Tap("Скидки выходного дня");
            app.WaitFor("В субботу и воскресенье скидка 10%");
            // The dimmed background under the open message closes it.
            app.Run("tap " + Regex.Match(app.Screen, @"(\d+)\s+\[tap\]\s+\d+\s+\[tap\]\s+\d+\s+Скидки выходного дня").Groups[1].Value);
            // Read, the message keeps only its delete swipe.
            var delete = Regex.Match(app.Screen, @"Скидки выходного дня\s+(\d+)\s+\[swipe\]\s+\d+\s+Удалить");
            Assert.True(delete.Success, app.Screen);
            app.Run("tap " + delete.Groups[1].Value);
            Assert.Contains("Уведомление удалено", app.Screen);
            Assert.DoesNotContain("Скидки выходного дня", app.Screen);
            app.Tap("ОТМЕНА");
            Thread.Sleep(4000);
            app.Run("screen");
            Assert.Contains("Скидки выходного дня", app.Screen);
            Assert.DoesNotContain("Уведомление удалено", app.Screen);

            // Unread, mailing 1 has its read swipe too; its delete swipe does not read it.
            const string unread = @"Бонусы скоро сгорят\s+\d+\s+\[swipe\]\s+(\d+)\s+\[swipe\]\s+\d+\s+Удалить";
            Assert.Matches(unread, app.Screen);
            app.Run("tap " + Regex.Match(app.Screen, unread).Groups[1].Value);
            app.Tap("ОТМЕНА");
            Thread.Sleep(4000);
            app.Run("screen");
            Assert.Matches(unread, app.Screen);
        }

        [Fact]
        public void TwoMarkedMessagesAreDeletedTogetherAndTheUndoBringsBothBack()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("envelop.png");
            app.WaitFor("Скидки выходного дня");
            // Each message is marked by its date (two lines above its subject).
            app.Run($"tap {app.Number("Бонусы скоро сгорят", -2)}");
            app.Run($"tap {app.Number("Скидки выходного дня", -2)}");
            // The panel of the marked messages: its delete comes first under the title.
            app.Run($"tap {app.Number("Уведомления", 1)}");
            Assert.Contains("Уведомления удалены", app.Screen);
            Assert.DoesNotContain("Скидки выходного дня", app.Screen);
            app.Tap("ОТМЕНА");

            Assert.Contains("Бонусы скоро сгорят", app.Screen);
            Assert.Contains("Скидки выходного дня", app.Screen);
        }

        [Fact]
        public void TheTokenIsSentAndAPushArrivesAsLocalNotificationWhoseTapOpensTheAnnouncement()
        {
            var tokensSent = AppSession.ServerPrinted("PUT /mobile/messaging -> 200");
            using var app = AppSession.SignedInMember();
            app.Run("push notification 2");
            Assert.Contains("[notification 2]", app.Screen);
            app.WaitFor("В субботу и воскресенье скидка 10%");
            // The announcement's header is the mailing's subject.
            Assert.Contains("Скидки выходного дня", app.Screen);
            Assert.True(AppSession.ServerPrinted("PUT /mobile/messaging -> 200") > tokensSent);
        }

        [Fact]
        public void APushTappedWhileTheAppIsNotRunningStartsItOnTheAnnouncement()
        {
            string home;
            using (var app = AppSession.SignedInMember())
                home = app.Home;
            using var again = new AppSession(home, "--push notification 2");

            again.WaitFor("В субботу и воскресенье скидка 10%");
        }

        [Fact]
        public void GiftsShowTheOffersOfTheMembersRegion()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("Подарки");
            app.WaitFor("Двойные бонусы на выпечку");
            Assert.DoesNotContain("В Самарканде", app.Screen);
        }

        [Fact]
        public void TappedCouponShowsItsCode()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("Ещё");
            app.Tap("Купоны");
            app.WaitFor("Скидка 15% на молотый кофе");
            app.Tap("Скидка 15% на молотый кофе");
            app.WaitFor("Покажите экран кассиру");
        }

        [Fact]
        public void FavouriteCategoriesKeepTheLimitAndSave()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("Ещё");
            app.Tap("Любимые");
            app.WaitFor("Можно выбрать ещё: 2");
            app.Tap("heart_unselected.png");
            app.WaitFor("Выбрать");
            // The page is asked to show the tapped category's heart as chosen.
            Assert.Contains("[script] document.getElementById('favorite-2').src = 'heart_selected.png';", app.Screen);
            app.Tap("heart_unselected.png", 1);
            app.WaitFor("максимальное число категорий");
            app.WaitFor("Выбрать", 10);
            app.Tap("Выбрать");
            app.WaitFor("[alert]");
            app.Tap("ОК");
            app.WaitFor("можно через 30 дней");
        }

        [Fact]
        public void AboutShowsTheProgramText()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("Ещё");
            app.Tap("О программе");
            app.WaitFor("Один бонус равен одному суму");
        }
    }
}

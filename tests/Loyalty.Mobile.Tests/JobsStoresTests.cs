/*
 * Drives the app end to end through store finding, the price checker, feedback and the wish list.
 * A member is signed in once, lazily, and each test then starts a fresh device process over that
 * data folder, so it opens already signed in. Elements are reached by their text or by an offset
 * from it through AppSession.Number, and Line reads back the text at a given number.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>Find stores, price checker, feedback and wish list, through the app from its start.</summary>
    public class JobsStoresTests
    {
        /// <summary>The member signs in once; each test starts the app again over that data folder.</summary>
        private static readonly Lazy<string> SignedInHome = new Lazy<string>(() =>
        {
            // Runs on the first test that asks for the folder. Disposing the session ends the
            // device but leaves the data folder, whose path is returned.
            using var app = new AppSession();
            app.Tap("Моя карта");
            // The consent is tapped through the element two lines above its text, not through the
            // text itself.
            app.Run($"tap {app.Number("Я согласен", -2)}");
            app.Type("Введите номер мобильного телефона", "901234567");
            app.Tap("Получить код");
            app.WaitFor("Введите код из СМС");
            Thread.Sleep(1000);
            app.EnterCode("+998901234567");
            app.WaitGone("Вход");
            Thread.Sleep(3000);
            return app.Home;
        });

        private static AppSession SignIn() => new AppSession(SignedInHome.Value);

        /// <summary>
        /// Returns the text of the screen line with the given number, parsed the way AppSession
        /// parses its lines. It throws if no line has that number.
        /// </summary>
        private static string Line(AppSession app, int number) =>
            app.Screen.Split('\n').Select(l => Regex.Match(l, @"^\s*(\d+)\s+(.*)$"))
                .First(m => m.Success && int.Parse(m.Groups[1].Value) == number).Groups[2].Value.TrimEnd();

        [Fact]
        public void FindStores_ListMapFilterFavouriteDetailsRoute()
        {
            using var app = SignIn();
            app.Tap("Магазины");
            app.Tap("Список");
            app.WaitFor("Адрес: Ташкент, Юнусабад");
            app.Tap("Карта");
            Assert.DoesNotContain("Адрес: Ташкент, Юнусабад", app.Screen);
            app.Tap("Список");

            // The wheel takes the region brought to its middle; a locality without stores empties the
            // list. The filter holds while its panel is open.
            app.Run($"tap {app.Number("Магазины", 1)}");
            app.Tap("Регион");
            // The scroll command brings the named line to the wheel's middle, which is where
            // Выбрать takes its value from.
            app.Run($"scroll {app.Number("Самаркандская область")}");
            app.Tap("Выбрать");
            app.WaitFor("Brightleaf Регистан");
            Assert.DoesNotContain("Brightleaf Чиланзар", app.Screen);
            app.Tap("Населённый пункт");
            app.Run($"scroll {app.Number("Каттакурган")}");
            app.Tap("Выбрать");
            app.WaitFor("Нет данных");
            app.Tap("Населённый пункт");
            app.Tap("Выбрать");
            app.WaitFor("Brightleaf Регистан");

            app.Tap("Brightleaf Регистан");
            app.WaitFor("09:00–21:00");
            app.WaitFor("+998 66 200 00 03");
            // Taps the element just above the opening hours. The test then expects the favourite
            // stores to show.
            app.Run($"tap {app.Number("Режим работы", -1)}");
            app.WaitFor("Избранные магазины");
            app.Tap("Маршрут");
            Assert.Contains("[maps] 39.6548,66.9757", app.Screen);

            // The store's name in its details shows it on the map: the map chapter takes the list's place,
            // with the store's marker showing its info window.
            app.Tap("Brightleaf Регистан", 1);
            Assert.DoesNotContain("[crash]", app.Screen);
            Assert.DoesNotContain("Самарканд, ул. Регистан, 5", app.Screen);
            Assert.Contains("[pin*] Brightleaf Регистан", app.Screen);
        }

        [Fact]
        public void PriceChecker_ScannedCodeShowsItsPriceInTheStore()
        {
            using var app = SignIn();
            app.Tap("Ещё");
            app.Tap("Проверка цены");
            app.Tap("Укажите магазин");
            app.Tap("Список");
            app.Tap("Brightleaf Чиланзар");
            app.Tap("Дать доступ");
            app.Tap("Сканировать код");
            // The device's scan command hands this barcode to the open scanner.
            app.Run("scan 4780000000014");
            app.WaitFor("Молоко 3,2% 1 л");
            Assert.Contains("11000 сум", app.Screen);
        }

        [Fact]
        public void Feedback_EmptyTextRefused_SentWithStorePhotoAndCallBack()
        {
            using var app = SignIn();
            app.Tap("Ещё");
            app.Tap("Обратная-связь");
            app.Tap("Отправить");
            Assert.Contains("Текст обращения", app.Screen);

            // Puts the picture in Pictures under the session's data folder, where the add-photo
            // step is expected to find it.
            var gallery = Directory.CreateDirectory(Path.Combine(app.Home, "Pictures")).FullName;
            File.WriteAllBytes(Path.Combine(gallery, "photo.png"), Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAAT0lEQVR42u3PQQkAAAgEsItjHGMbywi+hcEKLNP1WgQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQELgt3+gEt40cuyQAAAABJRU5ErkJggg=="));
            app.Run($"type {app.Number("Текст обращения", 1)} Молоко было просрочено");
            app.Tap("Укажите магазин");
            app.Tap("Список");
            app.Tap("Brightleaf Юнусабад");
            app.Tap("Добавить фото");
            // Adding the photo is expected to leave a copy under Documents/cache in the same
            // folder.
            Assert.True(File.Exists(Path.Combine(app.Home, "Documents", "cache", "photo.png")));
            // The callback switch is the element one line below its label.
            app.Run($"tap {app.Number("Перезвоните мне", 1)}");
            Assert.Contains("[switch on]", app.Screen);
            app.Tap("Отправить");
            app.WaitFor("Обращение отправлено");
            app.Tap("[button]");
            app.WaitFor("Главная");
            Assert.DoesNotContain("Текст обращения", app.Screen);
        }

        [Fact]
        public void WishList_AddEditGetRemove()
        {
            using var app = SignIn();
            app.Tap("Ещё");
            app.Tap("Список-желаний");
            app.Tap("Добавить желание");
            app.Type("Список желаний", "Кофе");
            app.WaitFor("Кофе");
            // Taps the element three lines below the wish's name. The line two below the name must
            // then read 2.
            app.Run($"tap {app.Number("Кофе", 3)}");
            Assert.Equal("2", Line(app, app.Number("Кофе", 2)));
            // The first swipe is expected to move the wish into the fulfilled list. The swipe on
            // the next line then removes it, which leaves the list empty.
            app.Run($"tap {app.Number("[swipe]")}");
            app.WaitFor("Исполненные желания");
            app.Run($"tap {app.Number("[swipe]", 1)}");
            app.WaitFor("Список желаний пуст");
        }
    }
}

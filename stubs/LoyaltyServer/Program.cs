// Stands in for the two back ends the app calls through RemoteDataService: the mobile proxy (/mobile/...: sign-in
// codes, registration, terms, the loyalty URL) and the loyalty server (/api/...), and for the store's page of the app
// that its update check reads (/store/apps/details). Every answer is computed from the in-memory State seeded from
// seed.json; sign-in and password codes are printed here ("CODE <to> <code>") for want of SMS. The loyalty URL it
// hands out is its own address. Start: dotnet run -- --urls http://127.0.0.1:5080 [--storeVersion 2.0]
using System.Globalization;
using System.Text.Json;
using LoyaltyServer;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
var app = builder.Build();
var S = State.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
S.StoreVersion = app.Configuration["storeVersion"] ?? S.StoreVersion;
var gate = new SemaphoreSlim(1);

// One request at a time over the state; the Company header must name the seeded company; Fail → LoyaltyException body.
app.Use(async (ctx, next) =>
{
    await gate.WaitAsync();
    try
    {
        if (!ctx.Request.Path.Equals("/api/alive", StringComparison.OrdinalIgnoreCase) && !ctx.Request.Path.StartsWithSegments("/store") && ctx.Request.Headers["Company"] != S.Company)
        {
            throw new Fail(400, "Неизвестная компания");
        }
        await next();
    }
    catch (Fail f)
    {
        ctx.Response.StatusCode = f.Status;
        await ctx.Response.WriteAsJsonAsync(new Dictionary<string, object> { ["loyalty-code"] = f.Status, ["Message"] = f.Message }, State.Json);
    }
    catch (Exception e) when (e is not OperationCanceledException)
    {
        Console.WriteLine(e);
        ctx.Response.StatusCode = 500;
        await ctx.Response.WriteAsJsonAsync(new Dictionary<string, object> { ["loyalty-code"] = 500, ["Message"] = "Внутренняя ошибка сервера" }, State.Json);
    }
    finally
    {
        gate.Release();
        Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
    }
});

IResult Ok(object value) => Results.Json(value, State.Json);
string Q(HttpContext c, string name) => c.Request.Query[name].FirstOrDefault() is { Length: > 0 } v ? v : null;
long? QLong(HttpContext c, string name) => long.TryParse(Q(c, name), out var v) ? v : null;
bool? QBool(HttpContext c, string name) => bool.TryParse(Q(c, name), out var v) ? v : null;
DateTime? QDate(HttpContext c, string name) =>
    DateTime.TryParseExact(Q(c, name), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
    || DateTime.TryParse(Q(c, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : null;
// "+" may arrive decoded as a space.
string QPhone(HttpContext c) => Q(c, "phone")?.Trim() is { } p ? (p.StartsWith('+') ? p : "+" + p) : null;
string Bearer(HttpContext c) => c.Request.Headers.Authorization.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
string OwnUrl(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}{c.Request.PathBase}";
async Task<T> Body<T>(HttpContext c) => await c.Request.ReadFromJsonAsync<T>(State.Json);

string MpPhone(HttpContext c) => Bearer(c) is { } t && S.MpTokens.TryGetValue(t, out var phone) ? phone : throw new Fail(401, "Требуется повторный вход");
Customer Me(HttpContext c) => Bearer(c) is { } t && S.LoyaltyTokens.TryGetValue(t, out var id) ? S.Customers.First(x => x.Id == id) : throw new Fail(401, "Требуется повторный вход");
string Issue(Customer c)
{
    var token = State.NewToken();
    S.LoyaltyTokens[token] = c.Id;
    return token;
}

// ---------------------------------------------------------------- the proxy (/mobile)

app.MapGet("/mobile/config", () => Ok(new { useCaptcha = S.UseCaptcha }));

app.MapGet("/mobile/login", (HttpContext c) =>
{
    var phone = QPhone(c);
    if (phone == null || !phone.StartsWith(S.PhonePrefix) || phone.Length != S.PhonePrefix.Length + S.PhoneDigits || !phone[1..].All(char.IsDigit))
    {
        throw new Fail(400, "Неверный номер телефона");
    }
    S.LoginCodes[phone] = S.SendCode(phone);
    return Ok(new { LifeTime = S.CodeLifetimeSeconds, TryCountVerification = S.CodeTries });
});

app.MapGet("/mobile/checkcode", (HttpContext c) =>
{
    var phone = QPhone(c) ?? throw new Fail(400, "Неверный номер телефона");
    State.CheckCode(S.LoginCodes, phone, Q(c, "code"));
    var mpToken = State.NewToken();
    S.MpTokens[mpToken] = phone;
    var customer = S.Customers.FirstOrDefault(x => x.Phone == phone);
    if (customer is { Registered: true })
    {
        return Ok(new { Token = Issue(customer), RegistrationToken = (string)null, MPServerToken = mpToken, Customer = (object)null, LoyaltyUrl = OwnUrl(c), ExistDiscountCard = S.HasActiveCard(customer), cardactivity = S.CardActivity(customer) });
    }
    if (customer == null)
    {
        customer = new Customer { Id = S.Customers.Max(x => x.Id) + 1, Phone = phone };
        S.Customers.Add(customer);
    }
    var registrationToken = State.NewToken();
    S.RegistrationTokens[registrationToken] = customer.Id;
    return Ok(new { Token = (string)null, RegistrationToken = registrationToken, MPServerToken = mpToken, Customer = S.Profile(customer), LoyaltyUrl = OwnUrl(c), ExistDiscountCard = false, cardactivity = S.CardActivity(customer) });
});

app.MapGet("/mobile/term", () => Ok(S.Terms));

app.MapGet("/mobile/loyaltyurl", (HttpContext c) => { MpPhone(c); return Ok(OwnUrl(c)); });

app.MapGet("/mobile/check", (HttpContext c) =>
{
    MpPhone(c);
    return Ok(!Version.TryParse(c.Request.Headers["Version"], out var v) || v >= Version.Parse(S.MinAppVersion));
});

app.MapPut("/mobile/messaging", (HttpContext c) =>
{
    MpPhone(c);
    return Results.Ok();
});

app.MapPut("/mobile/counters", (HttpContext c) =>
{
    MpPhone(c);
    return Results.Ok();
});

app.MapPost("/mobile/saveclient", async (HttpContext c) =>
{
    var phone = MpPhone(c);
    var customer = Q(c, "loyaltyToken") is { } t && S.RegistrationTokens.TryGetValue(t, out var id) ? S.Customers.First(x => x.Id == id) : null;
    if (customer == null || customer.Phone != phone)
    {
        throw new Fail(401, "Регистрационный токен недействителен");
    }
    var coupon = Q(c, "coupon");
    if (coupon != null && !S.PromoCodes.ContainsKey(coupon))
    {
        throw new Fail(400, "Промокод не найден");
    }
    S.ApplyProfile(customer, await Body<List<Upload>>(c), registration: true);
    if (coupon != null)
    {
        S.Ledger.Add(new Entry { Id = S.Ledger.Max(e => e.Id) + 1, CustomerId = customer.Id, DateTime = State.Now, Type = Tx.INC, Amount = S.PromoCodes[coupon] });
    }
    customer.Registered = true;
    S.RegistrationTokens.Remove(Q(c, "loyaltyToken"));
    return Ok(new { Token = Issue(customer), LoyaltyUrl = OwnUrl(c) });
});

// ---------------------------------------------------------------- the loyalty server (/api): cards

app.MapGet("/api/alive", () => Ok(true));

object CardDto(Card k) => new
{
    ID = k.Id, k.Number, k.IsActive, k.IsBlocked, CanPayBonuses = k.IsActive && !k.IsBlocked, CanAccrualBonuses = k.IsActive && !k.IsBlocked,
    k.IsVirtual, k.ReasonBlocking, k.ActivationDate, k.ExpirationDate,
};
object Verification(int actionType, string description) => new { ActionType = actionType, Description = description };

app.MapGet("/api/discountCard/get", (HttpContext c) => { var me = Me(c); return Ok(S.Cards.Where(k => k.CustomerId == me.Id).Select(CardDto)); });
app.MapGet("/api/discountCard/getcardactivity", (HttpContext c) => Ok(S.CardActivity(Me(c))));

void CanIssueVirtual(Customer me)
{
    if (S.Cards.Any(k => k.CustomerId == me.Id && k.IsVirtual)) { throw new Fail(400, "Виртуальная карта уже выпущена"); }
    if (!S.VirtualCardEnabled) { throw new Fail(400, "Выпуск виртуальной карты недоступен"); }
}
void IssueVirtual(Customer me)
{
    long id = S.Cards.Max(k => k.Id) + 1;
    var now = State.Now;
    S.Cards.Add(new Card
    {
        Id = id, Number = State.Ean13(S.VirtualCardPrefix + id.ToString().PadLeft(12 - S.VirtualCardPrefix.Length, '0')), CustomerId = me.Id,
        IsVirtual = true, IsActive = true, ActivationDate = now, ExpirationDate = now.AddYears(S.CardYears),
    });
}

app.MapGet("/api/discountCard/getvirtualcardverification", (HttpContext c) =>
{
    var me = Me(c);
    CanIssueVirtual(me);
    if (!string.IsNullOrEmpty(S.VirtualCardAgreement)) { return Ok(Verification(1, S.VirtualCardAgreement)); }
    IssueVirtual(me);
    return Ok(null);
});

app.MapPut("/api/discountCard/setvirtualcardbindingagreement", (HttpContext c) =>
{
    var me = Me(c);
    CanIssueVirtual(me);
    IssueVirtual(me);
    return Results.Ok();
});

Card FreeCard(HttpContext c, Customer me)
{
    var card = S.Cards.FirstOrDefault(k => !k.IsVirtual && k.Number == Q(c, "number")) ?? throw new Fail(404, "Карта не найдена");
    if (card.CustomerId == me.Id) { throw new Fail(409, "Карта уже привязана к вашему счёту"); }
    if (card.CustomerId != null) { throw new Fail(409, "Карта уже привязана"); }
    if (card.IsBlocked) { throw new Fail(400, "Карта заблокирована"); }
    return card;
}
void Bind(Card card, Customer me)
{
    card.CustomerId = me.Id;
    card.IsActive = true;
    card.ActivationDate = State.Now;
}
const string CardCodeRequest = "Введите проверочный код с оборота карты";

app.MapGet("/api/discountCard/getphysicalcardverification", (HttpContext c) =>
{
    var me = Me(c);
    var card = FreeCard(c, me);
    if (!string.IsNullOrEmpty(S.PhysicalCardAgreement)) { return Ok(Verification(1, S.PhysicalCardAgreement)); }
    if (card.VerificationValue != null) { return Ok(Verification(0, CardCodeRequest)); }
    Bind(card, me);
    return Ok(null);
});

app.MapPut("/api/discountCard/setphysicalcardbindingagreement", (HttpContext c) =>
{
    var me = Me(c);
    var card = FreeCard(c, me);
    if (card.VerificationValue != null) { return Ok(Verification(0, CardCodeRequest)); }
    Bind(card, me);
    return Ok(null);
});

app.MapPut("/api/discountCard/checkphysicalcardverificationvalue", (HttpContext c) =>
{
    var me = Me(c);
    var card = FreeCard(c, me);
    if (card.VerificationValue != null && card.VerificationValue != Q(c, "verification-value")) { throw new Fail(400, "Неверный проверочный код"); }
    Bind(card, me);
    return Results.Ok();
});

Card MyCard(HttpContext c, Customer me) => S.Cards.FirstOrDefault(k => k.CustomerId == me.Id && k.Number == Q(c, "number")) ?? throw new Fail(404, "Карта не найдена");

app.MapPut("/api/discountCard/blockDiscountCard", (HttpContext c) =>
{
    var card = MyCard(c, Me(c));
    card.IsBlocked = true;
    card.IsActive = false;
    card.ReasonBlocking = "Заблокирована клиентом";
    S.OneTimeCodes.Remove(card.Id);
    return Results.Ok();
});

app.MapGet("/api/discountCard/onetimecode", (HttpContext c) =>
{
    var card = MyCard(c, Me(c));
    if (!card.IsActive || card.IsBlocked) { throw new Fail(404, "Активная карта не найдена"); }
    var code = S.OneTimeCodes[card.Id] = State.Ean13(State.Digits(12));
    int codeType = Math.Max(0, Array.IndexOf(["EAN_13", "PDF_417", "QR_CODE"], S.Settings.CodeType));
    return Ok(new { CodeType = codeType, Code = code, Validity = S.OneTimeCodeSeconds, error_correction_level = S.Settings.ErrorCorrectionLevel });
});

// ---------------------------------------------------------------- bonuses and cheques

app.MapGet("/api/indicator/get", (HttpContext c) =>
{
    var me = Me(c);
    decimal amount = S.Balance(me);
    var mine = S.Ledger.Where(e => e.CustomerId == me.Id).ToList();
    var sales = S.Cheques.Where(q => q.CustomerId == me.Id && q.Type == 0).Select(S.Totals).ToList();
    return Ok(new
    {
        S.CurrencySign, S.Rate, Amount = amount,
        Inc = mine.Where(e => e.IsAccrual).Sum(e => e.Amount),
        Pay = mine.Where(e => e.Type is Tx.DEC or Tx.SALE_CHEQUE_DEC).Sum(e => e.Amount),
        Rtm = mine.Where(e => e.Type == Tx.RTM).Sum(e => e.Amount),
        Deferred = mine.Where(e => e.IsAccrual && e.ActiveFrom > State.Now).Sum(e => e.Amount),
        SavedMoneyAmount = sales.Sum(t => t.Money + t.Pay * S.Rate),
        bonus_accuracy = S.BonusAccuracy,
    });
});

IEnumerable<T> Page<T>(HttpContext c, IEnumerable<T> items) => items.Skip((int)(QLong(c, "skip") ?? 0)).Take((int)(QLong(c, "take") ?? int.MaxValue));
bool InPeriod(HttpContext c, DateTime d, string from = "dtFrom", string to = "dtTo") => !(d < QDate(c, from)) && !(d > QDate(c, to));

app.MapGet("/api/transaction/getBonus", (HttpContext c) =>
{
    var me = Me(c);
    S.Remnants(me);
    var entries = S.Ledger.Where(e => e.CustomerId == me.Id && InPeriod(c, e.DateTime)).OrderByDescending(e => e.DateTime);
    return Ok(Page(c, entries).Select(e => new { ChequeID = e.ChequeId, e.DateTime, Type = (int)e.Type, Bonus = e.Amount, ValidDateTime = e.ValidUntil, DelayDateTime = e.ActiveFrom }));
});

app.MapGet("/api/transaction/GetRetirementBonus", (HttpContext c) =>
    Ok(S.Remnants(Me(c)).Where(r => r.Left > 0 && r.Accrual.ValidUntil is { } until && InPeriod(c, until))
        .Select(r => new { DateTime = r.Accrual.ValidUntil.Value, Bonus = r.Left })));

IEnumerable<Cheque> MyCheques(HttpContext c, Customer me, string from, string to, string card) =>
    S.Cheques.Where(q => q.CustomerId == me.Id && InPeriod(c, q.DateTime, from, to) && (QLong(c, card) is not { } id || q.CardId == id)).OrderByDescending(q => q.DateTime);
string StoreAddress(long storeId) => S.Stores.FirstOrDefault(s => s.Id == storeId) is { } s ? s.Address ?? s.Name : null;

app.MapGet("/api/cheque/getcheques", (HttpContext c) =>
    Ok(Page(c, MyCheques(c, Me(c), "dtFrom", "dtTo", "discountCardID")).Select(q =>
    {
        var t = S.Totals(q);
        return new { id = q.Id, datetime = q.DateTime, storeaddress = StoreAddress(q.StoreId), type = q.Type, amount = t.Gross, paidmoney = t.Payment, discount = t.Money, accrualbonus = t.Inc };
    })));

app.MapGet("/api/cheque/getreport", (HttpContext c) =>
{
    var totals = MyCheques(c, Me(c), "dtfrom", "dtto", "discountcardid").Select(q => (Sign: q.Type == 1 ? -1 : 1, T: S.Totals(q))).ToList();
    return Ok(new
    {
        amount = totals.Sum(x => x.Sign * x.T.Gross),
        amounttopay = totals.Sum(x => x.Sign * (x.T.Gross - x.T.Money)),
        paidmoney = totals.Sum(x => x.Sign * x.T.Payment),
    });
});

Cheque MyCheque(Customer me, long? id) => S.Cheques.FirstOrDefault(q => q.Id == id && q.CustomerId == me.Id) ?? throw new Fail(404, "Чек не найден");

app.MapGet("/api/cheque/get", (HttpContext c) =>
{
    var me = Me(c);
    var q = MyCheque(me, QLong(c, "id"));
    var t = S.Totals(q);
    var store = S.Stores.FirstOrDefault(s => s.Id == q.StoreId);
    decimal net = t.Gross - t.Money;
    var lines = q.Lines.Select(l =>
    {
        decimal gross = l.Qty * l.Price, bonusShare = net == 0 ? 0 : Math.Round((gross - l.Discount) / net * t.Pay * S.Rate, 2);
        var ratings = S.Evaluations.Where(e => e.Key.Product == l.ProductId).Select(e => (double)e.Value.Evaluation).ToList();
        return new
        {
            id = l.ProductId, S.Products.FirstOrDefault(p => p.Id == l.ProductId)?.Name, Quantity = l.Qty,
            Discounts = new { Amount = l.Discount + bonusShare, Bonus = bonusShare, Money = l.Discount },
            Amount = gross - l.Discount, l.Discount, Payment = gross - l.Discount - bonusShare,
            rating = new { evaluation = S.Evaluations.TryGetValue((me.Id, q.Id, l.ProductId), out var mine) ? mine.Evaluation : 0, rating = ratings.Count > 0 ? ratings.Average() : (double?)null },
        };
    });
    return Ok(new
    {
        ID = q.Id, StoreName = store?.Name, StoreAddress = store?.Address, q.DateTime, q.Type, Amount = t.Gross, t.Payment, PaymentGiftCard = q.GiftCard,
        Bonus = new { ID = q.Id, t.Inc, t.Dec, t.Pay },
        Discounts = new { Amount = t.Money + t.Pay * S.Rate, Bonus = t.Pay * S.Rate, t.Money },
        ChequeLines = lines,
        lowevaluationreasons = S.LowEvaluationReasons.Select(r => new { index = r.Index, description = r.Description }),
    });
});

app.MapPut("/api/productitem/evaluate", async (HttpContext c) =>
{
    var me = Me(c);
    var e = await Body<JsonElement>(c);
    long Get(string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0;
    var q = MyCheque(me, Get("chequeid"));
    long product = Get("productid"), evaluation = Get("evaluation"), reason = Get("reason");
    if (!q.Lines.Any(l => l.ProductId == product)) { throw new Fail(404, "Товар не найден в чеке"); }
    if (evaluation is < 1 or > 5) { throw new Fail(400, "Оценка должна быть от одного до пяти"); }
    if (evaluation < 4 && !S.LowEvaluationReasons.Any(r => r.Index == reason)) { throw new Fail(400, "Укажите причину низкой оценки"); }
    S.Evaluations[(me.Id, q.Id, product)] = ((byte)evaluation, (byte)reason, e.TryGetProperty("comment", out var comment) ? comment.GetString() : null);
    return Results.Ok();
});

// ---------------------------------------------------------------- mailings, offers, points

IEnumerable<Mailing> Visible(Customer me) => S.Mailings.Where(m => (m.CustomerId == null || m.CustomerId == me.Id) && !m.DeletedBy.Contains(me.Id));
Mailing VisibleOne(HttpContext c, Customer me) => Visible(me).FirstOrDefault(m => m.Id == QLong(c, "id")) ?? throw new Fail(404, "Сообщение не найдено");

app.MapGet("/api/mailing/Get", (HttpContext c) =>
{
    var me = Me(c);
    return Ok(Visible(me).Where(m => !m.IsCoupon).OrderByDescending(m => m.DateTime).Select(m => new { ID = m.Id, m.DateTime, m.Subject, IsRead = m.ReadBy.Contains(me.Id) }));
});
app.MapGet("/api/mailing/getcontent", (HttpContext c) => Ok(new { wrapped = VisibleOne(c, Me(c)).Message }));
app.MapGet("/api/mailing/getById", (HttpContext c) =>
{
    var me = Me(c);
    var m = VisibleOne(c, me);
    return Ok(new { ID = m.Id, m.DateTime, m.Subject, IsRead = m.ReadBy.Contains(me.Id), m.Message });
});
app.MapGet("/api/mailing/getByCoupon", (HttpContext c) =>
{
    var me = Me(c);
    return Ok(Visible(me).Where(m => m.IsCoupon).OrderByDescending(m => m.DateTime).Select(m => new { ID = m.Id, m.DateTime, m.Subject, m.Message, IsRead = m.ReadBy.Contains(me.Id), m.Number }));
});
app.MapDelete("/api/mailing/delete", async (HttpContext c) =>
{
    var me = Me(c);
    var ids = await Body<List<long>>(c);
    Visible(me).Where(m => ids.Contains(m.Id)).ToList().ForEach(m => m.DeletedBy.Add(me.Id));
    return Results.Ok();
});
app.MapPut("/api/mailing/setRead", async (HttpContext c) =>
{
    var me = Me(c);
    var ids = await Body<List<long>>(c);
    Visible(me).Where(m => ids.Contains(m.Id)).ToList().ForEach(m => m.ReadBy.Add(me.Id));
    return Ok(Array.Empty<object>());
});
app.MapPut("/api/mailing/setReceived", (HttpContext c) =>
{
    var me = Me(c);
    VisibleOne(c, me).ReceivedBy.Add(me.Id);
    return Results.Ok();
});

app.MapGet("/api/promotionProgram/get", (HttpContext c) =>
{
    var area = S.EnumId(Me(c), "AdministrativeArea");
    return Ok(S.Offers.Where(o => o.AreaIds.Count == 0 || (area != null && o.AreaIds.Contains(area.Value))).Select(o => new { ID = o.Id, Stores = o.StoreIds, o.Offers }));
});
app.MapGet("/api/promotionProgram/getAboutProgramText", (HttpContext c) => { Me(c); return Ok(S.AboutProgram); });
app.MapGet("/api/point", (HttpContext c) => { Me(c); return Ok(S.Points); });

// ---------------------------------------------------------------- the customer: profile and password

app.MapGet("/api/customer/get", (HttpContext c) => Ok(S.Profile(Me(c))));
app.MapPost("/api/customer/save", async (HttpContext c) =>
{
    S.ApplyProfile(Me(c), await Body<List<Upload>>(c), registration: false);
    return Results.Ok();
});
app.MapGet("/api/customer/getverificationcode", (HttpContext c) =>
{
    var me = Me(c);
    S.PasswordCodes[me.Id] = S.SendCode(me.Phone);
    return Ok(new { LifeTime = S.CodeLifetimeSeconds, TryCountVerification = S.CodeTries });
});
app.MapPut("/api/customer/checkverificationcode", async (HttpContext c) =>
{
    var me = Me(c);
    var body = await Body<JsonElement>(c);
    State.CheckCode(S.PasswordCodes, me.Id, body.TryGetProperty("code", out var code) ? code.GetString() : null);
    var token = State.NewToken();
    S.PasswordTokens[token] = (me.Id, State.Now.AddMinutes(10));
    return Ok(new { AuthorizationToken = token, Pattern = S.PasswordPattern, Description = S.PasswordDescription });
});
app.MapPut("/api/customer/updatepassword", async (HttpContext c) =>
{
    var me = Me(c);
    var body = await Body<JsonElement>(c);
    string Get(string name) => body.TryGetProperty(name, out var v) ? v.GetString() : null;
    if (Get("authorizationToken") is not { } token || !S.PasswordTokens.TryGetValue(token, out var issued) || issued.Customer != me.Id || issued.Expires < State.Now)
    {
        throw new Fail(400, "Код подтверждения устарел");
    }
    if (Get("password") is not { } password || !System.Text.RegularExpressions.Regex.IsMatch(password, S.PasswordPattern))
    {
        throw new Fail(400, "Пароль не соответствует требованиям");
    }
    S.PasswordTokens.Remove(token);
    me.PasswordHash = State.Hash(password);
    return Results.Ok();
});

// ---------------------------------------------------------------- areas, localities, stores, settings

app.MapGet("/api/area", (HttpContext c) =>
{
    var area = S.EnumId(Me(c), "AdministrativeArea");
    return Ok(S.Areas.Select(a => new { a.Id, a.Name, is_domestic = a.Id == area }));
});
app.MapGet("/api/locality/get", (HttpContext c) =>
{
    var locality = S.EnumId(Me(c), "Locality");
    return Ok(S.Localities.Where(l => l.AreaId == QLong(c, "areaId")).Select(l => new { l.Id, l.Name, is_domestic = l.Id == locality }));
});
app.MapGet("/api/store/get", (HttpContext c) =>
{
    var me = Me(c);
    IEnumerable<Store> stores = S.Stores;
    long? locality = QLong(c, "localityId"), area = QLong(c, "administrativeAreaId");
    if (locality == null && area == null && QBool(c, "userLocationRelated") != false)
    {
        locality = S.EnumId(me, "Locality");
        area = locality == null ? S.EnumId(me, "AdministrativeArea") : null;
    }
    if (locality != null) { stores = stores.Where(s => s.LocalityId == locality); }
    else if (area != null) { stores = stores.Where(s => s.AreaId == area); }
    bool withAddress = QBool(c, "withAddress") != false;
    return Ok(stores.Select(s => new { ID = s.Id, s.Name, s.IsClosed, Address = withAddress ? s.Address : null, s.MapX, s.MapY, mode = s.Mode, uid = s.Uid }));
});
app.MapGet("/api/store/properties", (HttpContext c) =>
{
    Me(c);
    var store = S.Stores.FirstOrDefault(s => s.Id == QLong(c, "storeId")) ?? throw new Fail(404, "Магазин не найден");
    return Ok(store.Properties);
});
app.MapGet("/api/settings/get", (HttpContext c) => { Me(c); return Ok(S.Settings); });

// ---------------------------------------------------------------- favourites, price checker, feedback

app.MapGet("/api/favoriteItem/get", (HttpContext c) =>
{
    var me = Me(c);
    var now = State.Now;
    return Ok(new
    {
        MaxCount = S.Favorites.MaxCount, changeddate = me.FavoritesChangedAt, changedelay = S.Favorites.ChangeDelayDays, currentdate = now,
        Categories = S.Favorites.Items.Where(i => i.DateFrom <= now && now <= i.DateTo)
            .Select(i => new { ID = i.Id, i.Name, i.Description, DateSelect = me.Favorites.Contains(i.Id) ? me.FavoritesChangedAt : null, i.DateFrom, i.DateTo }),
    });
});
app.MapPost("/api/favoriteItem/save", async (HttpContext c) =>
{
    var me = Me(c);
    var ids = await Body<List<long>>(c);
    var now = State.Now;
    if (ids.Any(id => !S.Favorites.Items.Any(i => i.Id == id))) { throw new Fail(400, "Категория не найдена"); }
    if (ids.Distinct().Count() > S.Favorites.MaxCount) { throw new Fail(400, $"Можно выбрать не более {S.Favorites.MaxCount} категорий"); }
    if (me.FavoritesChangedAt?.AddDays(S.Favorites.ChangeDelayDays) is { } next && next > now)
    {
        throw new Fail(400, $"Изменение будет доступно через {Math.Ceiling((next - now).TotalDays)} дн.");
    }
    me.Favorites = ids.Distinct().ToList();
    me.FavoritesChangedAt = now;
    return Results.Ok();
});

app.MapGet("/api/pricechecker", (HttpContext c) =>
{
    Me(c);
    var product = S.Products.FirstOrDefault(p => p.Code == Q(c, "code"));
    if (product == null || !product.Prices.TryGetValue(Q(c, "storeUid") ?? "", out var price)) { throw new Fail(404, "Товар не найден"); }
    return Ok(new { product.Name, product.Description, OrdinaryPrice = price.Ordinary.ToString(CultureInfo.InvariantCulture), GiftPrice = price.Gift.ToString(CultureInfo.InvariantCulture) });
});

app.MapGet("/api/feedback/getreasons", (HttpContext c) => { Me(c); return Ok(S.FeedbackReasons.Select(r => new { index = r.Index, description = r.Description })); });
app.MapPost("/api/feedback/uploadfeedback", async (HttpContext c) =>
{
    var me = Me(c);
    var f = await Body<JsonElement>(c);
    JsonElement Get(string name) => f.TryGetProperty(name, out var v) ? v : default;
    if (!S.FeedbackReasons.Any(r => Get("reasontype") is { ValueKind: JsonValueKind.Number } v && r.Index == v.GetInt32())) { throw new Fail(400, "Причина обращения не найдена"); }
    if (Get("content") is not { ValueKind: JsonValueKind.String } content || string.IsNullOrWhiteSpace(content.GetString())) { throw new Fail(400, "Напишите текст обращения"); }
    if (Get("storeid") is { ValueKind: JsonValueKind.Number } store && !S.Stores.Any(s => s.Id == store.GetInt64())) { throw new Fail(400, "Магазин не найден"); }
    var files = Get("attachments") is { ValueKind: JsonValueKind.Array } list ? list.EnumerateArray().ToList() : [];
    if (files.Count > S.Settings.FeedbackAttachmentsCount) { throw new Fail(400, $"Можно приложить не более {S.Settings.FeedbackAttachmentsCount} файлов"); }
    if (files.Any(a => a.TryGetProperty("binarydata", out var data) && data.GetBytesFromBase64().Length > S.Settings.FeedbackAttachmentKBytesCount * 1024))
    {
        throw new Fail(400, $"Файл больше {S.Settings.FeedbackAttachmentKBytesCount} КБ");
    }
    Console.WriteLine($"FEEDBACK {me.Phone}: {content.GetString()}");
    return Results.Ok();
});

// ---------------------------------------------------------------- the store's page of the app (/store), read by its update check

app.MapGet("/store/apps/details", (HttpContext c) => Q(c, "id") == S.StorePackage
    ? Results.Content($"<html><body><script>data:[[[\"{S.StoreVersion}\"]]]</script></body></html>", "text/html")
    : Results.NotFound());

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"LISTENING {string.Join(" ", app.Urls)}"));
app.Run();

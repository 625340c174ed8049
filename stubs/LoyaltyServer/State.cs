// Stands in for the loyalty back end's data: one company's customers, cards, bonus ledger, cheques, mailings, stores
// and settings, loaded from seed.json and kept in memory, with the rules that compute answers from them.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace LoyaltyServer;

/// <summary>An error answered as the app's LoyaltyException body; messages are Cyrillic only.</summary>
public class Fail(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

public enum Tx { OTHER, INC, DEC, RTM, SALE_CHEQUE_INC, SALE_CHEQUE_DEC, RETURN_CHEQUE_INC, RETURN_CHEQUE_DEC }

public class NameValue { public string Name { get; set; } public string Value { get; set; } }
public class IdName { public int Id { get; set; } public string Name { get; set; } }
public class Area { public long Id { get; set; } public string Name { get; set; } }
public class Locality { public long Id { get; set; } public long AreaId { get; set; } public string Name { get; set; } }
public class Reason { public byte Index { get; set; } public string Description { get; set; } }
public class Price { public decimal Ordinary { get; set; } public decimal Gift { get; set; } }
public class Point { public long Id { get; set; } public string Name { get; set; } public string AdvertisingText { get; set; } public int AccrualPoints { get; set; } }
public class Offer { public int Id { get; set; } public List<int> StoreIds { get; set; } = []; public List<long> AreaIds { get; set; } = []; public List<string> Offers { get; set; } = []; }

public class Store
{
    public long Id { get; set; }
    public string Uid { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public decimal? MapX { get; set; }
    public decimal? MapY { get; set; }
    public long AreaId { get; set; }
    public long LocalityId { get; set; }
    public bool IsClosed { get; set; }
    public NameValue Mode { get; set; }
    public List<NameValue> Properties { get; set; } = [];
}

public class Product
{
    public long Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Dictionary<string, Price> Prices { get; set; } = [];
}

/// <summary>A profile field template (PropertyDTO without its value).</summary>
public class Field
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public byte Type { get; set; }
    public bool IsRequired { get; set; }
    public bool ReadOnly { get; set; }
    public string Pattern { get; set; }
    public List<IdName> Values { get; set; }
}

public class Customer
{
    public long Id { get; set; }
    public string Phone { get; set; }
    public bool Registered { get; set; }
    public Dictionary<string, JsonElement> Profile { get; set; } = [];
    public string PasswordHash { get; set; }
    public List<long> Favorites { get; set; } = [];
    public DateTime? FavoritesChangedAt { get; set; }
}

public class Card
{
    public long Id { get; set; }
    public string Number { get; set; }
    public long? CustomerId { get; set; }
    public bool IsVirtual { get; set; }
    public bool IsActive { get; set; }
    public bool IsBlocked { get; set; }
    public string ReasonBlocking { get; set; }
    public DateTime? ActivationDate { get; set; }
    public DateTime ExpirationDate { get; set; }
    public string VerificationValue { get; set; }
}

public class Line { public long ProductId { get; set; } public decimal Qty { get; set; } public decimal Price { get; set; } public decimal Discount { get; set; } }

public class Cheque
{
    public long Id { get; set; }
    public long CustomerId { get; set; }
    public long CardId { get; set; }
    public long StoreId { get; set; }
    public DateTime DateTime { get; set; }
    public int Type { get; set; }
    public List<Line> Lines { get; set; } = [];
    public decimal GiftCard { get; set; }
}

/// <summary>One bonus ledger entry; Amount is positive, the type says whether it adds or takes.</summary>
public class Entry
{
    public long Id { get; set; }
    public long CustomerId { get; set; }
    public long? ChequeId { get; set; }
    public DateTime DateTime { get; set; }
    public Tx Type { get; set; }
    public decimal Amount { get; set; }
    public DateTime? ActiveFrom { get; set; }
    public DateTime? ValidUntil { get; set; }
    public bool IsAccrual => Type is Tx.INC or Tx.SALE_CHEQUE_INC or Tx.RETURN_CHEQUE_INC;
}

public class Mailing
{
    public int Id { get; set; }
    public long? CustomerId { get; set; }
    public DateTime DateTime { get; set; }
    public string Subject { get; set; }
    public string Message { get; set; }
    public bool IsCoupon { get; set; }
    public string Number { get; set; }
    public HashSet<long> ReadBy { get; set; } = [];
    public HashSet<long> DeletedBy { get; set; } = [];
    public HashSet<long> ReceivedBy { get; set; } = [];
}

public class Category
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
}

public class Favorites { public int MaxCount { get; set; } public int ChangeDelayDays { get; set; } public List<Category> Items { get; set; } = []; }

/// <summary>The answers of /api/settings/get, under the app's SettingsDTO names.</summary>
public class Settings
{
    public bool IsVisibleCoupons { get; set; } = true;
    public bool IsVisibleFavoriteItems { get; set; }
    [JsonPropertyName("is_store_name_available")] public bool IsStoreNameAvailable { get; set; } = true;
    [JsonPropertyName("code_type")] public string CodeType { get; set; }
    [JsonPropertyName("error_correction_level")] public string ErrorCorrectionLevel { get; set; }
    [JsonPropertyName("pricechecker_enabled")] public bool PricecheckerEnabled { get; set; }
    [JsonPropertyName("feedbackattachmentscount")] public int FeedbackAttachmentsCount { get; set; }
    [JsonPropertyName("feedbackattachmentkbytescount")] public int FeedbackAttachmentKBytesCount { get; set; }
    [JsonPropertyName("feedbackenabled")] public bool FeedbackEnabled { get; set; }
    [JsonPropertyName("feedbackdescription")] public string FeedbackDescription { get; set; }
    [JsonPropertyName("supportphonenumber")] public string SupportPhoneNumber { get; set; }
}

/// <summary>A code sent to a phone (sign-in or password change) and the tries left for it.</summary>
public record SentCode(string Code, DateTime Expires, int TriesLeft);

/// <summary>The whole state: the seed's data plus what the running server issues (codes, tokens, evaluations).</summary>
public class State
{
    public string Company { get; set; }
    public string PhonePrefix { get; set; }
    public int PhoneDigits { get; set; }
    public int CodeLifetimeSeconds { get; set; }
    public int CodeTries { get; set; }
    public bool UseCaptcha { get; set; }
    public string MinAppVersion { get; set; }
    public string StorePackage { get; set; }
    public string StoreVersion { get; set; }
    public string Terms { get; set; }
    public string AboutProgram { get; set; }
    public string CurrencySign { get; set; }
    public decimal Rate { get; set; }
    public int BonusAccuracy { get; set; }
    public bool VirtualCardEnabled { get; set; }
    public bool PhysicalCardEnabled { get; set; }
    public string VirtualCardAgreement { get; set; }
    public string PhysicalCardAgreement { get; set; }
    public string VirtualCardPrefix { get; set; }
    public int CardYears { get; set; }
    public int OneTimeCodeSeconds { get; set; }
    public string PasswordPattern { get; set; }
    public string PasswordDescription { get; set; }
    public Dictionary<string, decimal> PromoCodes { get; set; } = [];
    public Settings Settings { get; set; } = new();
    public List<Area> Areas { get; set; } = [];
    public List<Locality> Localities { get; set; } = [];
    public List<Store> Stores { get; set; } = [];
    public List<Product> Products { get; set; } = [];
    public List<Field> Fields { get; set; } = [];
    public List<Customer> Customers { get; set; } = [];
    public List<Card> Cards { get; set; } = [];
    public List<Cheque> Cheques { get; set; } = [];
    public List<Entry> Ledger { get; set; } = [];
    public List<Mailing> Mailings { get; set; } = [];
    public List<Offer> Offers { get; set; } = [];
    public List<Point> Points { get; set; } = [];
    public Favorites Favorites { get; set; } = new();
    public List<Reason> FeedbackReasons { get; set; } = [];
    public List<Reason> LowEvaluationReasons { get; set; } = [];

    [JsonIgnore] public Dictionary<string, SentCode> LoginCodes { get; } = [];
    [JsonIgnore] public Dictionary<long, SentCode> PasswordCodes { get; } = [];
    [JsonIgnore] public Dictionary<string, (long Customer, DateTime Expires)> PasswordTokens { get; } = [];
    [JsonIgnore] public Dictionary<string, string> MpTokens { get; } = [];
    [JsonIgnore] public Dictionary<string, long> RegistrationTokens { get; } = [];
    [JsonIgnore] public Dictionary<string, long> LoyaltyTokens { get; } = [];
    [JsonIgnore] public Dictionary<(long Customer, long Cheque, long Product), (byte Evaluation, byte Reason, string Comment)> Evaluations { get; } = [];
    [JsonIgnore] public Dictionary<long, string> OneTimeCodes { get; } = [];

    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        PropertyNamingPolicy = null,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters = { new DateConverter(), new JsonStringEnumConverter() },
    };

    public static State Load(string path) => JsonSerializer.Deserialize<State>(File.ReadAllText(path), Json);

    public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

    public static string NewToken() => Guid.NewGuid().ToString("N");

    public static string Digits(int count) => string.Concat(Enumerable.Range(0, count).Select(_ => RandomNumberGenerator.GetInt32(10)));

    public static string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));

    /// <summary>Twelve digits plus the EAN-13 check digit.</summary>
    public static string Ean13(string twelve)
    {
        int sum = twelve.Select((ch, i) => (ch - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
        return twelve + (10 - sum % 10) % 10;
    }

    /// <summary>Issues a code for a phone or customer and prints it, as the SMS this server cannot send.</summary>
    public SentCode SendCode(string to)
    {
        var code = new SentCode(Digits(4), Now.AddSeconds(CodeLifetimeSeconds), CodeTries);
        Console.WriteLine($"CODE {to} {code.Code}");
        return code;
    }

    /// <summary>Checks a sent code: a wrong one uses up a try, an expired or used-up one must be asked for again.</summary>
    public static void CheckCode<TKey>(Dictionary<TKey, SentCode> codes, TKey key, string entered)
    {
        if (!codes.TryGetValue(key, out var sent))
        {
            throw new Fail(400, "Код не запрашивался, запросите новый");
        }
        if (sent.Expires < Now)
        {
            codes.Remove(key);
            throw new Fail(400, "Срок действия кода истёк, запросите новый");
        }
        if (sent.Code != entered)
        {
            if (sent.TriesLeft <= 1) { codes.Remove(key); } else { codes[key] = sent with { TriesLeft = sent.TriesLeft - 1 }; }
            throw new Fail(400, "Неверный код подтверждения");
        }
        codes.Remove(key);
    }

    public bool HasActiveCard(Customer c) => Cards.Any(k => k.CustomerId == c.Id && k.IsActive && !k.IsBlocked);

    public object CardActivity(Customer c) => new
    {
        virtualcardbindingactivityenabled = VirtualCardEnabled && !Cards.Any(k => k.CustomerId == c.Id && k.IsVirtual),
        physicalcardbindingactivityenabled = PhysicalCardEnabled && Cards.Any(k => k.CustomerId == null && !k.IsVirtual && !k.IsBlocked),
    };

    public long? EnumId(Customer c, string field) =>
        c.Profile.TryGetValue(field, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : null;

    /// <summary>The choices of an enum field: areas, the localities of the customer's area, or the template's own.</summary>
    public List<IdName> ValuesOf(Field f, Customer c) => f.Id switch
    {
        "AdministrativeArea" => Areas.Select(a => new IdName { Id = (int)a.Id, Name = a.Name }).ToList(),
        "Locality" => Localities.Where(l => l.AreaId == EnumId(c, "AdministrativeArea")).Select(l => new IdName { Id = (int)l.Id, Name = l.Name }).ToList(),
        _ => f.Values ?? [],
    };

    /// <summary>The profile as the app's PropertyDTO list; enum values as {Id, Name}.</summary>
    public IEnumerable<object> Profile(Customer c) => Fields.Select(f =>
    {
        bool isEnum = f.Type is 3 or 5;
        object value = f.Id switch
        {
            "Phone" => c.Phone,
            "Password" => "",
            _ => c.Profile.TryGetValue(f.Id, out var v) ? (isEnum ? ValuesOf(f, c).FirstOrDefault(x => v.ValueKind == JsonValueKind.Number && x.Id == v.GetInt32()) : v) : null,
        };
        return new { f.Id, f.Name, f.Description, f.Type, f.IsRequired, f.ReadOnly, f.Pattern, Value = value, Values = isEnum ? ValuesOf(f, c) : null };
    });

    /// <summary>
    /// Takes profile values sent by the app (registration or profile save): each is checked against its template;
    /// read-only fields keep the server's value. A new area drops a locality outside it.
    /// </summary>
    public void ApplyProfile(Customer c, List<Upload> items, bool registration)
    {
        var before = new Dictionary<string, JsonElement>(c.Profile);
        try
        {
            Apply(c, items, registration);
        }
        catch (Fail)
        {
            c.Profile = before;
            throw;
        }
    }

    private void Apply(Customer c, List<Upload> items, bool registration)
    {
        foreach (var u in (items ?? []).OrderBy(x => x.Id == "Locality"))
        {
            var f = Fields.FirstOrDefault(x => x.Id == u.Id) ?? throw new Fail(400, "Неизвестное поле анкеты");
            if (f.ReadOnly || f.Id is "Phone" or "Password")
            {
                continue;
            }
            var v = u.Value;
            var wrong = new Fail(400, $"Поле «{f.Name}» заполнено неверно");
            if (v.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null || (v.ValueKind == JsonValueKind.String && v.GetString() == ""))
            {
                c.Profile.Remove(f.Id);
                continue;
            }
            JsonElement stored = v;
            switch (f.Type)
            {
                case 0 when v.ValueKind != JsonValueKind.Number:
                case 4 when v.ValueKind is not (JsonValueKind.True or JsonValueKind.False):
                case 1 or 6 when v.ValueKind != JsonValueKind.String:
                    throw wrong;
                case 1 or 6 when !string.IsNullOrEmpty(f.Pattern) && !Regex.IsMatch(v.GetString(), f.Pattern):
                    throw wrong;
                case 2:
                    if (v.ValueKind != JsonValueKind.String || !DateTime.TryParse(v.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) { throw wrong; }
                    stored = JsonSerializer.SerializeToElement(date.ToString("yyyy-MM-ddTHH:mm:ss"));
                    break;
                case 3:
                    var idElement = v.ValueKind == JsonValueKind.Object ? v.EnumerateObject().FirstOrDefault(p => p.Name.Equals("Id", StringComparison.OrdinalIgnoreCase)).Value : v;
                    if (idElement.ValueKind != JsonValueKind.Number || !ValuesOf(f, c).Any(x => x.Id == idElement.GetInt32())) { throw wrong; }
                    stored = JsonSerializer.SerializeToElement(idElement.GetInt64());
                    break;
            }
            c.Profile[f.Id] = stored;
        }
        var locality = EnumId(c, "Locality");
        if (locality != null && !Localities.Any(l => l.Id == locality && l.AreaId == EnumId(c, "AdministrativeArea")))
        {
            c.Profile.Remove("Locality");
        }
        var missing = registration ? Fields.FirstOrDefault(f => f.IsRequired && f.Id != "Phone" && !c.Profile.ContainsKey(f.Id)) : null;
        if (missing != null)
        {
            throw new Fail(400, $"Не заполнено поле «{missing.Name}»");
        }
    }

    /// <summary>
    /// Accruals that are active now and what is left of each after every debit, spending first what burns first.
    /// Leftovers past their end date are written off as RTM entries (once: the entry then counts as a debit).
    /// </summary>
    public List<(Entry Accrual, decimal Left)> Remnants(Customer c)
    {
        var now = Now;
        var mine = Ledger.Where(e => e.CustomerId == c.Id).ToList();
        decimal debit = mine.Where(e => !e.IsAccrual).Sum(e => e.Amount);
        var result = new List<(Entry, decimal)>();
        foreach (var a in mine.Where(e => e.IsAccrual && (e.ActiveFrom ?? e.DateTime) <= now).OrderBy(e => e.ValidUntil ?? DateTime.MaxValue).ThenBy(e => e.DateTime))
        {
            decimal taken = Math.Min(debit, a.Amount);
            debit -= taken;
            decimal left = a.Amount - taken;
            if (left > 0 && a.ValidUntil < now)
            {
                Ledger.Add(new Entry { Id = Ledger.Max(e => e.Id) + 1, CustomerId = c.Id, DateTime = a.ValidUntil.Value, Type = Tx.RTM, Amount = left });
                left = 0;
            }
            result.Add((a, left));
        }
        return result;
    }

    public decimal Balance(Customer c) => Remnants(c).Sum(r => r.Left);

    /// <summary>The sums of a cheque, computed from its lines and its ledger entries.</summary>
    public (decimal Gross, decimal Money, decimal Pay, decimal Inc, decimal Dec, decimal Payment) Totals(Cheque q)
    {
        decimal gross = q.Lines.Sum(l => l.Qty * l.Price);
        decimal money = q.Lines.Sum(l => l.Discount);
        var entries = Ledger.Where(e => e.ChequeId == q.Id).ToList();
        decimal pay = entries.Where(e => e.Type == Tx.SALE_CHEQUE_DEC).Sum(e => e.Amount);
        decimal inc = entries.Where(e => e.Type is Tx.SALE_CHEQUE_INC or Tx.RETURN_CHEQUE_INC).Sum(e => e.Amount);
        decimal dec = entries.Where(e => e.Type == Tx.RETURN_CHEQUE_DEC).Sum(e => e.Amount);
        return (gross, money, pay, inc, dec, gross - money - pay * Rate - q.GiftCard);
    }
}

/// <summary>One uploaded profile value (the app's UploadingPropertyDTO).</summary>
public record Upload(string Id, JsonElement Value);

/// <summary>
/// Dates travel as ISO text with no offset, as the app reads and writes them. The seed may also say "-10d" or
/// "+5d 14:30": days from today, so its history stays recent and its expiries stay ahead.
/// </summary>
public class DateConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string s = reader.GetString();
        var m = Regex.Match(s, @"^([+-]\d+)d(?: (\d\d?):(\d\d))?$");
        if (m.Success)
        {
            var time = m.Groups[2].Success ? new TimeSpan(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), 0) : TimeSpan.FromHours(12);
            return DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)) + time;
        }
        return DateTime.SpecifyKind(DateTime.Parse(s, CultureInfo.InvariantCulture), DateTimeKind.Unspecified);
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
}

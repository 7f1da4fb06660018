/*
 * Builds, once per process, a single PostgreSqlSchemaQueries catalogue of 23 record kinds and
 * their named fields, and exposes it through the static readonly Schema field. The static
 * constructor creates the container first, then adds one PostgreSqlSchemaObjectQuey per kind. Each
 * kind gets a Guid Id, a Russian Description, an IdentityFieldId and a Fields list filled through
 * collection initializers. Every kind sets IdentityFieldId to the same 4f414fbb Guid, and in every
 * kind that Guid is the Id of its last field, named "Id". No method takes input: every value is a
 * fixed literal, and callers only read Schema after the runtime has run the constructor.
 */
using System;
using SydeVia.Wattle3.Mappers.PostgreSql.Schema;
using SydeVia.Wattle3.Mappers.Schema;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;

/// <summary>
/// Провайдер <see cref="PostgreSqlSchemaQueries"/>.
/// </summary>
/// <remarks>
/// 1. В автоматически генерируемом файле!
/// 2. Выполняется только инициализация статического класса.
/// </remarks>
public static class PostgreSqlSchemaQueriesProvider
{
    #region public and internal  methods

    /// <summary>
    /// Статический конструктор класса <see cref="PostgreSqlSchemaQueriesProvider"/>.
    /// </summary>
    static PostgreSqlSchemaQueriesProvider()
    {
        // Schema is null until this assignment, so it has to come before the first
        // Schema.Objects.Add below. If it ran later, that call would throw a
        // NullReferenceException inside the static constructor, and the runtime would then raise
        // TypeInitializationException on every later access to the class. Because the field is
        // static readonly, only this constructor can assign it. The runtime runs this body at most
        // once, before Schema is first used, so all callers share one instance. Readonly fixes
        // only the reference; Objects and each Fields list are as mutable as their own types
        // allow.
        Schema = new PostgreSqlSchemaQueries();
        // [ecc8959f-6398-4d8d-8445-a343c24b77e8, } Контроль изменений
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Контроль изменений",
            Id = new Guid("ecc8959f-6398-4d8d-8445-a343c24b77e8"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Контроль изменений
                new ()
                {
                    // The change-control kind is the smallest entry: its Fields holds one field,
                    // and that field is the one the IdentityFieldId above resolves to, since both
                    // carry the 4f414fbb Guid. The field's Description repeats the kind's
                    // Description, as every Id field in this constructor does, while other fields
                    // carry their own labels. The Fields = { ... } form has no new before the
                    // braces, so C# calls Add on a collection the object already holds; if Fields
                    // were null, this initializer would throw. new () takes its type from that Add
                    // method's parameter.
                    Description = "Контроль изменений",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [6aa1db80-8b57-4d33-b4d6-e1289c4ce62e, } Пользователь
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Пользователь",
            Id = new Guid("6aa1db80-8b57-4d33-b4d6-e1289c4ce62e"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [841e2664-57ac-43b2-8184-23b7a6b859a1, ] Пользователь
                new ()
                {
                    // IdentityFieldId has to be resolved within one kind's Fields, not across the
                    // schema. The 4f414fbb Guid is the Id field of all 23 kinds, so a schema-wide
                    // search for it matches 23 fields. Worked example: scanning this user kind's
                    // eight fields for 4f414fbb stops at the eighth, Name "Id". All eight fields
                    // here, Login and Password included, get Order and Where true and
                    // EvaluatedValue null. Nothing in this constructor gives any EvaluatedValue a
                    // non-null value.
                    Description = "Дата создания",
                    Id = new Guid("841e2664-57ac-43b2-8184-23b7a6b859a1"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [2fef99e6-20cb-4f1e-91aa-cdaa79206aa9, ] Пользователь
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("2fef99e6-20cb-4f1e-91aa-cdaa79206aa9"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [e4c7c926-d722-4b4b-a8b0-2e9bebfd7fc7, ] Пользователь
                new ()
                {
                    Description = "Признак активации",
                    Id = new Guid("e4c7c926-d722-4b4b-a8b0-2e9bebfd7fc7"),
                    Order = true,
                    Where = true,
                    Name = "Activated",
                    EvaluatedValue = null
                },
                // [13d08850-833f-48aa-af07-a06b98246c8f, ] Пользователь
                new ()
                {
                    Description = "Признак разрешения на работу",
                    Id = new Guid("13d08850-833f-48aa-af07-a06b98246c8f"),
                    Order = true,
                    Where = true,
                    Name = "Enabled",
                    EvaluatedValue = null
                },
                // [021a8ee8-ca00-4306-836f-4610bd346a09, ] Пользователь
                new ()
                {
                    Description = "Логин",
                    Id = new Guid("021a8ee8-ca00-4306-836f-4610bd346a09"),
                    Order = true,
                    Where = true,
                    Name = "Login",
                    EvaluatedValue = null
                },
                // [d5dfde30-afee-4c4d-a95f-7b9a67087f5e, ] Пользователь
                new ()
                {
                    Description = "Пароль",
                    Id = new Guid("d5dfde30-afee-4c4d-a95f-7b9a67087f5e"),
                    Order = true,
                    Where = true,
                    Name = "Password",
                    EvaluatedValue = null
                },
                // [1e4c7245-0248-4f9b-b30b-a53b04777094, ] Пользователь
                new ()
                {
                    Description = "Профиль",
                    Id = new Guid("1e4c7245-0248-4f9b-b30b-a53b04777094"),
                    Order = true,
                    Where = true,
                    Name = "Profile",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Пользователь
                new ()
                {
                    Description = "Пользователь",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [7b65a3f6-32bf-4df2-9463-bf98b2fd9b03, } Системный лог
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Системный лог",
            Id = new Guid("7b65a3f6-32bf-4df2-9463-bf98b2fd9b03"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [fabb42ed-5c3a-4234-8bf6-0cffa10baa18, ] Системный лог
                new ()
                {
                    // The system log kind shows the split used in every kind. The field named Data
                    // gets Order and Where false, while its five siblings (CreateDate, Code, Type,
                    // Message, Id) get true. Across all 23 kinds, every field named Data is
                    // false/false and every other field is true/true. These flags are literals
                    // written on each entry, not computed from Name, so the pattern is kept by
                    // hand. Copying a neighbouring entry to add a column copies its flags too.
                    // Apart from the shared Id Guid, every field Guid here belongs only to this
                    // kind.
                    Description = "Дата создания",
                    Id = new Guid("fabb42ed-5c3a-4234-8bf6-0cffa10baa18"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [e3d3d0f8-7e96-4979-bf73-b0b527e6f76c, ] Системный лог
                new ()
                {
                    Description = "Код записи",
                    Id = new Guid("e3d3d0f8-7e96-4979-bf73-b0b527e6f76c"),
                    Order = true,
                    Where = true,
                    Name = "Code",
                    EvaluatedValue = null
                },
                // [ff1c3d22-44de-4488-8fd3-1e5925ffa40a, ] Системный лог
                new ()
                {
                    Description = "Тип записи",
                    Id = new Guid("ff1c3d22-44de-4488-8fd3-1e5925ffa40a"),
                    Order = true,
                    Where = true,
                    Name = "Type",
                    EvaluatedValue = null
                },
                // [b446c595-7046-42ec-8b51-d67ac42328be, ] Системный лог
                new ()
                {
                    Description = "Сообщение",
                    Id = new Guid("b446c595-7046-42ec-8b51-d67ac42328be"),
                    Order = true,
                    Where = true,
                    Name = "Message",
                    EvaluatedValue = null
                },
                // [e4e2c27a-124d-44de-93e7-62b411c24d6a, ] Системный лог
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("e4e2c27a-124d-44de-93e7-62b411c24d6a"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Системный лог
                new ()
                {
                    Description = "Системный лог",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [1320614d-06cf-40ea-b6f2-7726fc1518c7, } Партиция таблицы БД
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Партиция таблицы БД",
            Id = new Guid("1320614d-06cf-40ea-b6f2-7726fc1518c7"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [e2b3ecf0-17b5-4212-9da0-3c05f17e5c3f, ] Партиция таблицы БД
                new ()
                {
                    // The partition kind has nine fields, none named Data, so all are true/true.
                    // Two pairs describe what a partition holds: MinGroupId with
                    // MaxNotIncludeGroupId, and MinId with MaxNotIncludeId. Their Description
                    // strings say the Min value is held in the partition and the MaxNotInclude
                    // value is not. This constructor only registers the fields: it checks neither
                    // that Min is below MaxNotInclude nor that different partitions' ranges stay
                    // apart. TableName, PartitionName and Day are plain registered fields with
                    // EvaluatedValue null.
                    Description = "Дата создания",
                    Id = new Guid("e2b3ecf0-17b5-4212-9da0-3c05f17e5c3f"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [0617eeaf-95c0-4e62-abc8-4f32fc81c0ef, ] Партиция таблицы БД
                new ()
                {
                    Description = "Имя таблицы БД",
                    Id = new Guid("0617eeaf-95c0-4e62-abc8-4f32fc81c0ef"),
                    Order = true,
                    Where = true,
                    Name = "TableName",
                    EvaluatedValue = null
                },
                // [1a062039-4a49-4d63-80c0-bcd0ac79b200, ] Партиция таблицы БД
                new ()
                {
                    Description = "Имя партиции таблицы БД",
                    Id = new Guid("1a062039-4a49-4d63-80c0-bcd0ac79b200"),
                    Order = true,
                    Where = true,
                    Name = "PartitionName",
                    EvaluatedValue = null
                },
                // [840edb69-c08f-4d64-a05a-440888cc7398, ] Партиция таблицы БД
                new ()
                {
                    Description = "День партиции таблицы БД",
                    Id = new Guid("840edb69-c08f-4d64-a05a-440888cc7398"),
                    Order = true,
                    Where = true,
                    Name = "Day",
                    EvaluatedValue = null
                },
                // [72889c90-73c2-4d41-82c1-c36c27ffd0a8, ] Партиция таблицы БД
                new ()
                {
                    Description = "Минимальный идентификатор группы идентити хранимый в партиции",
                    Id = new Guid("72889c90-73c2-4d41-82c1-c36c27ffd0a8"),
                    Order = true,
                    Where = true,
                    Name = "MinGroupId",
                    EvaluatedValue = null
                },
                // [408730b7-2fa1-4b3e-a6a8-74e7efa0397b, ] Партиция таблицы БД
                new ()
                {
                    Description = "Максимальный идентификатор группы идентити не хранимый в партиции",
                    Id = new Guid("408730b7-2fa1-4b3e-a6a8-74e7efa0397b"),
                    Order = true,
                    Where = true,
                    Name = "MaxNotIncludeGroupId",
                    EvaluatedValue = null
                },
                // [087d9636-4846-400b-8882-8d10b22339fb, ] Партиция таблицы БД
                new ()
                {
                    Description = "Минимальный идентити хранимый в партиции",
                    Id = new Guid("087d9636-4846-400b-8882-8d10b22339fb"),
                    Order = true,
                    Where = true,
                    Name = "MinId",
                    EvaluatedValue = null
                },
                // [621e6e67-b436-4767-b933-e4313b6cc80c, ] Партиция таблицы БД
                new ()
                {
                    Description = "Максимальный идентити не хранимый в партиции",
                    Id = new Guid("621e6e67-b436-4767-b933-e4313b6cc80c"),
                    Order = true,
                    Where = true,
                    Name = "MaxNotIncludeId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Партиция таблицы БД
                new ()
                {
                    Description = "Партиция таблицы БД",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [986dd31b-b3f5-407f-b5c6-cf1fa6d5acf6, } Задание
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Задание",
            Id = new Guid("986dd31b-b3f5-407f-b5c6-cf1fa6d5acf6"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [9841becd-dd27-49a1-8cee-7734c66b32ca, ] Задание
                new ()
                {
                    // The task kind has nine fields. Data and Details are separate entries: only
                    // Data is false/false, while Details, StateDetails, State, Count and DataType
                    // are all true/true. Fields with similar Russian labels can therefore still
                    // carry different flags, so check each entry's literals rather than its label.
                    // Count's Description speaks of execution attempts, but this file only
                    // declares the field; it neither increments nor bounds it.
                    Description = "Дата создания",
                    Id = new Guid("9841becd-dd27-49a1-8cee-7734c66b32ca"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [cc4c135f-cd40-4380-9e39-6c1654352b19, ] Задание
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("cc4c135f-cd40-4380-9e39-6c1654352b19"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [70fdff4e-f512-49d1-ad9e-43abfc43ed83, ] Задание
                new ()
                {
                    Description = "Статус",
                    Id = new Guid("70fdff4e-f512-49d1-ad9e-43abfc43ed83"),
                    Order = true,
                    Where = true,
                    Name = "State",
                    EvaluatedValue = null
                },
                // [aea03c64-0710-400e-ba9f-c81168c71375, ] Задание
                new ()
                {
                    Description = "Детали статуса",
                    Id = new Guid("aea03c64-0710-400e-ba9f-c81168c71375"),
                    Order = true,
                    Where = true,
                    Name = "StateDetails",
                    EvaluatedValue = null
                },
                // [15d5764a-0001-4634-abe9-90afe72210c0, ] Задание
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("15d5764a-0001-4634-abe9-90afe72210c0"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [0853236a-8ec7-4123-8deb-aa52351c5584, ] Задание
                new ()
                {
                    Description = "Детали",
                    Id = new Guid("0853236a-8ec7-4123-8deb-aa52351c5584"),
                    Order = true,
                    Where = true,
                    Name = "Details",
                    EvaluatedValue = null
                },
                // [88ab9c10-2c54-4730-ba32-c52a6faffe10, ] Задание
                new ()
                {
                    Description = "Счётчик попыток исполнения",
                    Id = new Guid("88ab9c10-2c54-4730-ba32-c52a6faffe10"),
                    Order = true,
                    Where = true,
                    Name = "Count",
                    EvaluatedValue = null
                },
                // [559342f0-aa96-4857-94ae-29606940b279, ] Задание
                new ()
                {
                    Description = "Тип данных данных",
                    Id = new Guid("559342f0-aa96-4857-94ae-29606940b279"),
                    Order = true,
                    Where = true,
                    Name = "DataType",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Задание
                new ()
                {
                    Description = "Задание",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [8941dab4-cd94-4853-96c0-efcc4bc0a35d, } Тахограф
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Тахограф",
            Id = new Guid("8941dab4-cd94-4853-96c0-efcc4bc0a35d"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [625fc68a-1f1e-46ac-9e5d-25d920fd38b1, ] Тахограф
                new ()
                {
                    // The tachograph kind has no Data field, so all eight of its fields are
                    // true/true. CustomerProfileId and CustomerId are only named fields: no entry
                    // in this constructor refers to another kind, so any link to the user or
                    // profile kinds exists only in these Name strings. SerialDisplayNumber1 and
                    // SerialDisplayNumber2 are separate entries with separate Guids. Renaming one
                    // changes only its Name string, so anything that matches by Guid still finds
                    // it.
                    Description = "Дата создания",
                    Id = new Guid("625fc68a-1f1e-46ac-9e5d-25d920fd38b1"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [07c11332-3f60-4ca5-8f5b-76f5ec9fc001, ] Тахограф
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("07c11332-3f60-4ca5-8f5b-76f5ec9fc001"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [4ee5f181-a170-4f9c-9ac4-781322bebbf2, ] Тахограф
                new ()
                {
                    Description = "Серийный номер",
                    Id = new Guid("4ee5f181-a170-4f9c-9ac4-781322bebbf2"),
                    Order = true,
                    Where = true,
                    Name = "SerialNumber",
                    EvaluatedValue = null
                },
                // [b7fcaea5-d585-415e-937a-19ae57aea6e7, ] Тахограф
                new ()
                {
                    Description = "Печатный серийный номер №1",
                    Id = new Guid("b7fcaea5-d585-415e-937a-19ae57aea6e7"),
                    Order = true,
                    Where = true,
                    Name = "SerialDisplayNumber1",
                    EvaluatedValue = null
                },
                // [33c22a84-d5bc-485d-91b8-ccf200c8d69f, ] Тахограф
                new ()
                {
                    Description = "Печатный серийный номер №2",
                    Id = new Guid("33c22a84-d5bc-485d-91b8-ccf200c8d69f"),
                    Order = true,
                    Where = true,
                    Name = "SerialDisplayNumber2",
                    EvaluatedValue = null
                },
                // [ab1230cf-73d8-4791-a74b-5911020206cc, ] Тахограф
                new ()
                {
                    Description = "ID профиля пользователя",
                    Id = new Guid("ab1230cf-73d8-4791-a74b-5911020206cc"),
                    Order = true,
                    Where = true,
                    Name = "CustomerProfileId",
                    EvaluatedValue = null
                },
                // [a703f0c8-c1d3-4e6b-8a68-d6c33e7bf7f3, ] Тахограф
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("a703f0c8-c1d3-4e6b-8a68-d6c33e7bf7f3"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Тахограф
                new ()
                {
                    Description = "Тахограф",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [b6ee6285-b51e-4304-a67e-c141b886aead, } Профиль пользователя тахографа
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Профиль пользователя тахографа",
            Id = new Guid("b6ee6285-b51e-4304-a67e-c141b886aead"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [414dd6cc-51ff-43f1-968d-c312ddbe8f88, ] Профиль пользователя тахографа
                new ()
                {
                    // The tachograph user profile kind registers seven fields, all true/true. They
                    // include CloseDate alongside CreateDate and ModificationDate, and the pair
                    // CustomerId and TachographId. Its field Guids are its own: CustomerId here is
                    // 8d4fa4ab, not the a703f0c8 used by the tachograph kind's CustomerId. Code
                    // that matches fields by Guid therefore treats the two as different, while
                    // code that matches by Name sees both as CustomerId.
                    Description = "Дата создания",
                    Id = new Guid("414dd6cc-51ff-43f1-968d-c312ddbe8f88"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [e0c2b404-1fd4-4638-a9d3-31135f82a8e3, ] Профиль пользователя тахографа
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("e0c2b404-1fd4-4638-a9d3-31135f82a8e3"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [9d1ab8ad-1d9c-4188-b199-0296cfdd3054, ] Профиль пользователя тахографа
                new ()
                {
                    Description = "Дата закрытия",
                    Id = new Guid("9d1ab8ad-1d9c-4188-b199-0296cfdd3054"),
                    Order = true,
                    Where = true,
                    Name = "CloseDate",
                    EvaluatedValue = null
                },
                // [8d4fa4ab-b21f-4f58-93b1-00e33f7b8c45, ] Профиль пользователя тахографа
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("8d4fa4ab-b21f-4f58-93b1-00e33f7b8c45"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [58f42510-0d66-4e8a-b37f-139a50ca9434, ] Профиль пользователя тахографа
                new ()
                {
                    Description = "Профиль",
                    Id = new Guid("58f42510-0d66-4e8a-b37f-139a50ca9434"),
                    Order = true,
                    Where = true,
                    Name = "Profile",
                    EvaluatedValue = null
                },
                // [bbbc7ff9-c1e0-489f-b987-4ab9c657ae0b, ] Профиль пользователя тахографа
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("bbbc7ff9-c1e0-489f-b987-4ab9c657ae0b"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Профиль пользователя тахографа
                new ()
                {
                    Description = "Профиль пользователя тахографа",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [b7b67754-d562-4b8f-b39a-7861d2ead875, } Идентификационные данные тахографа
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Идентификационные данные тахографа",
            Id = new Guid("b7b67754-d562-4b8f-b39a-7861d2ead875"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [d7db74ae-c90f-4c18-9e62-e7eed5e0c4cc, ] Идентификационные данные тахографа
                new ()
                {
                    // This is the first of two kinds whose Description is "Идентификационные
                    // данные тахографа"; the other, 1a3a3c5b, follows directly. Because the two
                    // Descriptions are identical, only Id tells the kinds apart, and a lookup by
                    // Description returns whichever one the search reaches first. This kind has
                    // just three fields, ModificationDate, EventId and Id, with no CreateDate and
                    // no Data. It and the change-control kind are the only two kinds whose first
                    // field is not CreateDate.
                    Description = "Дата модификации",
                    Id = new Guid("d7db74ae-c90f-4c18-9e62-e7eed5e0c4cc"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [39d3c104-373b-4b95-af12-c9e33158c99e, ] Идентификационные данные тахографа
                new ()
                {
                    Description = "ID события",
                    Id = new Guid("39d3c104-373b-4b95-af12-c9e33158c99e"),
                    Order = true,
                    Where = true,
                    Name = "EventId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Идентификационные данные тахографа
                new ()
                {
                    Description = "Идентификационные данные тахографа",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [1a3a3c5b-88aa-4998-9ec2-1fdbf5c0b73e, } Идентификационные данные тахографа
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Идентификационные данные тахографа",
            Id = new Guid("1a3a3c5b-88aa-4998-9ec2-1fdbf5c0b73e"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [43c787bd-c14c-4447-8406-36f932e1b810, ] Идентификационные данные тахографа
                new ()
                {
                    // This is the second kind with the tachograph identification Description. It
                    // is also the first of four kinds (this one, НКМ identification, state and
                    // navigation, and НКМ activation) that reuse the same Guids for CreateDate
                    // (43c787bd) and TachographId (88f27bf3). Their CustomerId and Data Guids
                    // differ per kind. A field Guid is therefore not unique across the schema;
                    // identifying a field unambiguously takes the pair of kind Id and field Id. Of
                    // the five fields, Data alone is false/false.
                    Description = "Дата создания",
                    Id = new Guid("43c787bd-c14c-4447-8406-36f932e1b810"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [88f27bf3-9568-479e-955b-61fd56684fdf, ] Идентификационные данные тахографа
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("88f27bf3-9568-479e-955b-61fd56684fdf"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [2199241b-da5f-4dea-8f6e-9987a450d8db, ] Идентификационные данные тахографа
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("2199241b-da5f-4dea-8f6e-9987a450d8db"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [46f9e079-837c-442d-afbb-c4b48229c41c, ] Идентификационные данные тахографа
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("46f9e079-837c-442d-afbb-c4b48229c41c"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Идентификационные данные тахографа
                new ()
                {
                    Description = "Идентификационные данные тахографа",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [c818719d-2a30-4b87-b467-6dbb96042fa1, } Идентификационные данные НКМ
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Идентификационные данные НКМ",
            Id = new Guid("c818719d-2a30-4b87-b467-6dbb96042fa1"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [43c787bd-c14c-4447-8406-36f932e1b810, ] Идентификационные данные НКМ
                new ()
                {
                    // The НКМ identification kind repeats the five-field layout above. CreateDate
                    // and TachographId keep the shared 43c787bd and 88f27bf3 Guids, while
                    // CustomerId (a27dd660) and Data (d4ecccd6) are new. Each literal is parsed
                    // separately by the Guid(string) constructor, so editing a shared Guid in one
                    // kind leaves it unchanged in the others. That constructor throws
                    // FormatException on a malformed string, which here would abort the whole
                    // static constructor.
                    Description = "Дата создания",
                    Id = new Guid("43c787bd-c14c-4447-8406-36f932e1b810"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [88f27bf3-9568-479e-955b-61fd56684fdf, ] Идентификационные данные НКМ
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("88f27bf3-9568-479e-955b-61fd56684fdf"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [a27dd660-f0ee-40e9-8355-2afc59a1e004, ] Идентификационные данные НКМ
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("a27dd660-f0ee-40e9-8355-2afc59a1e004"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [d4ecccd6-48b1-4ef5-8cd3-11cf2fe3a54a, ] Идентификационные данные НКМ
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("d4ecccd6-48b1-4ef5-8cd3-11cf2fe3a54a"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Идентификационные данные НКМ
                new ()
                {
                    Description = "Идентификационные данные НКМ",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [aa841bb6-24f1-4500-9fe2-2380202ad7bd, } Состояние тахографа и навигация
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Состояние тахографа и навигация",
            Id = new Guid("aa841bb6-24f1-4500-9fe2-2380202ad7bd"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [43c787bd-c14c-4447-8406-36f932e1b810, ] Состояние тахографа и навигация
                new ()
                {
                    // The tachograph state and navigation kind is the third of the four that share
                    // 43c787bd and 88f27bf3; its CustomerId is f5d48264 and its Data is d33c5ae4.
                    // Worked example of the shared-Guid rule: searching the whole schema for field
                    // 88f27bf3 returns four TachographId fields, one each from kinds 1a3a3c5b,
                    // c818719d, aa841bb6 and 17ac73a4. Searching kind aa841bb6 alone returns
                    // exactly one.
                    Description = "Дата создания",
                    Id = new Guid("43c787bd-c14c-4447-8406-36f932e1b810"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [88f27bf3-9568-479e-955b-61fd56684fdf, ] Состояние тахографа и навигация
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("88f27bf3-9568-479e-955b-61fd56684fdf"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [f5d48264-6a26-47bd-9bdb-f4ef812f46d9, ] Состояние тахографа и навигация
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("f5d48264-6a26-47bd-9bdb-f4ef812f46d9"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [d33c5ae4-0b68-47c2-bb64-9c0d7e8d96f6, ] Состояние тахографа и навигация
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("d33c5ae4-0b68-47c2-bb64-9c0d7e8d96f6"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Состояние тахографа и навигация
                new ()
                {
                    Description = "Состояние тахографа и навигация",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [17ac73a4-fd4c-42c7-bc63-2e8082d4e3bf, } Активация НКМ
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Активация НКМ",
            Id = new Guid("17ac73a4-fd4c-42c7-bc63-2e8082d4e3bf"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [43c787bd-c14c-4447-8406-36f932e1b810, ] Активация НКМ
                new ()
                {
                    // The НКМ activation kind closes the group of four with the shared CreateDate
                    // and TachographId Guids; its CustomerId is fbdf3c30 and its Data is 2027aeb4.
                    // Like the rest of its group, it has neither ModificationDate nor EventId,
                    // while the snapshot kinds that follow carry both. Data stays false/false and
                    // the other four fields are true/true.
                    Description = "Дата создания",
                    Id = new Guid("43c787bd-c14c-4447-8406-36f932e1b810"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [88f27bf3-9568-479e-955b-61fd56684fdf, ] Активация НКМ
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("88f27bf3-9568-479e-955b-61fd56684fdf"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [fbdf3c30-4bab-44c4-b97b-2ced57032830, ] Активация НКМ
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("fbdf3c30-4bab-44c4-b97b-2ced57032830"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [2027aeb4-8c06-407d-9f3c-28688d2ffa0e, ] Активация НКМ
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("2027aeb4-8c06-407d-9f3c-28688d2ffa0e"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Активация НКМ
                new ()
                {
                    Description = "Активация НКМ",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [609a1f18-2fb9-4cde-a524-4a8f54200e37, } Снимок - идентификационные данные тахографа
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Снимок - идентификационные данные тахографа",
            Id = new Guid("609a1f18-2fb9-4cde-a524-4a8f54200e37"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [e4bec64f-18ec-4bd5-853e-957e654df598, ] Снимок - идентификационные данные тахографа
                new ()
                {
                    // This is the first of four snapshot kinds that share three field Guids:
                    // CreateDate e4bec64f, ModificationDate fd9530be and EventId 3cc32a01. Those
                    // Guids differ from the 43c787bd CreateDate of the non-snapshot group. A
                    // snapshot CreateDate and a non-snapshot CreateDate are therefore different
                    // fields by Guid, even though both are named CreateDate. Each snapshot kind
                    // has seven fields, and Data, TachographId and CustomerId get their own Guids
                    // in each one.
                    Description = "Дата создания",
                    Id = new Guid("e4bec64f-18ec-4bd5-853e-957e654df598"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [fd9530be-651b-43f1-b418-3b9680010c74, ] Снимок - идентификационные данные тахографа
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("fd9530be-651b-43f1-b418-3b9680010c74"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [3cc32a01-0786-4249-99a9-d0098ed74c2e, ] Снимок - идентификационные данные тахографа
                new ()
                {
                    Description = "ID последнего события снимка",
                    Id = new Guid("3cc32a01-0786-4249-99a9-d0098ed74c2e"),
                    Order = true,
                    Where = true,
                    Name = "EventId",
                    EvaluatedValue = null
                },
                // [c774116b-28dc-4041-af06-9e156f72cb03, ] Снимок - идентификационные данные тахографа
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("c774116b-28dc-4041-af06-9e156f72cb03"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [6f31b3eb-b026-4499-9ea8-818055b5e4b9, ] Снимок - идентификационные данные тахографа
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("6f31b3eb-b026-4499-9ea8-818055b5e4b9"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [51445986-7156-42bd-9c83-ea818db6acc1, ] Снимок - идентификационные данные тахографа
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("51445986-7156-42bd-9c83-ea818db6acc1"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Снимок - идентификационные данные тахографа
                new ()
                {
                    Description = "Снимок - идентификационные данные тахографа",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [a7fcf85f-f14e-46d1-a203-c021db0d7021, } Снимок - идентификационные данные НКМ
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Снимок - идентификационные данные НКМ",
            Id = new Guid("a7fcf85f-f14e-46d1-a203-c021db0d7021"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [e4bec64f-18ec-4bd5-853e-957e654df598, ] Снимок - идентификационные данные НКМ
                new ()
                {
                    // The НКМ identification snapshot keeps the same seven-field order as the
                    // tachograph snapshot: CreateDate, ModificationDate, EventId, Data,
                    // TachographId, CustomerId, Id. Only Data (c8bfb440), TachographId (0dad0b1b)
                    // and CustomerId (7396874f) are unique to it; the first three come from the
                    // shared snapshot set. Snapshot TachographId fields do not use the 88f27bf3
                    // Guid of the non-snapshot group, so matching TachographId by Guid never
                    // crosses between the two groups.
                    Description = "Дата создания",
                    Id = new Guid("e4bec64f-18ec-4bd5-853e-957e654df598"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [fd9530be-651b-43f1-b418-3b9680010c74, ] Снимок - идентификационные данные НКМ
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("fd9530be-651b-43f1-b418-3b9680010c74"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [3cc32a01-0786-4249-99a9-d0098ed74c2e, ] Снимок - идентификационные данные НКМ
                new ()
                {
                    Description = "ID последнего события снимка",
                    Id = new Guid("3cc32a01-0786-4249-99a9-d0098ed74c2e"),
                    Order = true,
                    Where = true,
                    Name = "EventId",
                    EvaluatedValue = null
                },
                // [c8bfb440-8073-42d3-91f2-345fac62928e, ] Снимок - идентификационные данные НКМ
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("c8bfb440-8073-42d3-91f2-345fac62928e"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [0dad0b1b-0d4d-4c10-ae20-74fd7275bf12, ] Снимок - идентификационные данные НКМ
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("0dad0b1b-0d4d-4c10-ae20-74fd7275bf12"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [7396874f-5d64-4f93-a847-5726573175e5, ] Снимок - идентификационные данные НКМ
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("7396874f-5d64-4f93-a847-5726573175e5"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Снимок - идентификационные данные НКМ
                new ()
                {
                    Description = "Снимок - идентификационные данные НКМ",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [4385d775-12d1-4781-89e2-5dce968d5d68, } Снимок - состояние тахографа и навигация
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Снимок - состояние тахографа и навигация",
            Id = new Guid("4385d775-12d1-4781-89e2-5dce968d5d68"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [e4bec64f-18ec-4bd5-853e-957e654df598, ] Снимок - состояние тахографа и навигация
                new ()
                {
                    // The state and navigation snapshot is the third kind with the shared snapshot
                    // Guids; its own are Data 5c0f72b2, TachographId 95510d0a and CustomerId
                    // ca254f6e. Worked example: searching the schema for EventId 3cc32a01 returns
                    // four fields, one in each snapshot kind. The aggregate and history kinds
                    // below register their EventId under 0d4ef2f8 and 69aadc61, so that search
                    // does not reach them.
                    Description = "Дата создания",
                    Id = new Guid("e4bec64f-18ec-4bd5-853e-957e654df598"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [fd9530be-651b-43f1-b418-3b9680010c74, ] Снимок - состояние тахографа и навигация
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("fd9530be-651b-43f1-b418-3b9680010c74"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [3cc32a01-0786-4249-99a9-d0098ed74c2e, ] Снимок - состояние тахографа и навигация
                new ()
                {
                    Description = "ID последнего события снимка",
                    Id = new Guid("3cc32a01-0786-4249-99a9-d0098ed74c2e"),
                    Order = true,
                    Where = true,
                    Name = "EventId",
                    EvaluatedValue = null
                },
                // [5c0f72b2-8508-4f7b-b6ac-eb74a56c4238, ] Снимок - состояние тахографа и навигация
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("5c0f72b2-8508-4f7b-b6ac-eb74a56c4238"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [95510d0a-a7ef-4f88-8542-0485d141af2c, ] Снимок - состояние тахографа и навигация
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("95510d0a-a7ef-4f88-8542-0485d141af2c"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [ca254f6e-5b85-419d-9d68-2ce1406aab7f, ] Снимок - состояние тахографа и навигация
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("ca254f6e-5b85-419d-9d68-2ce1406aab7f"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Снимок - состояние тахографа и навигация
                new ()
                {
                    Description = "Снимок - состояние тахографа и навигация",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [d460e70a-58b6-4db2-9e18-c1f4a43cfa16, } Снимок - активация НКМ
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Снимок - активация НКМ",
            Id = new Guid("d460e70a-58b6-4db2-9e18-c1f4a43cfa16"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [e4bec64f-18ec-4bd5-853e-957e654df598, ] Снимок - активация НКМ
                new ()
                {
                    // The НКМ activation snapshot is the last of the four that share e4bec64f,
                    // fd9530be and 3cc32a01; its own Guids are Data 885f798b, TachographId
                    // 44689e48 and CustomerId 6079619c. All seven field Guids within this kind are
                    // distinct, so a search by Guid inside this one Fields list finds at most one
                    // field. Nothing in this constructor checks that property: a repeated Guid
                    // inside one list would be added without complaint from this code.
                    Description = "Дата создания",
                    Id = new Guid("e4bec64f-18ec-4bd5-853e-957e654df598"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [fd9530be-651b-43f1-b418-3b9680010c74, ] Снимок - активация НКМ
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("fd9530be-651b-43f1-b418-3b9680010c74"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [3cc32a01-0786-4249-99a9-d0098ed74c2e, ] Снимок - активация НКМ
                new ()
                {
                    Description = "ID последнего события снимка",
                    Id = new Guid("3cc32a01-0786-4249-99a9-d0098ed74c2e"),
                    Order = true,
                    Where = true,
                    Name = "EventId",
                    EvaluatedValue = null
                },
                // [885f798b-aa66-48a2-acba-ff6f58f39ac2, ] Снимок - активация НКМ
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("885f798b-aa66-48a2-acba-ff6f58f39ac2"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [44689e48-8cfc-44d4-be86-29471f5b9300, ] Снимок - активация НКМ
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("44689e48-8cfc-44d4-be86-29471f5b9300"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [6079619c-1ce9-4946-802e-2e43e6fbe9ad, ] Снимок - активация НКМ
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("6079619c-1ce9-4946-802e-2e43e6fbe9ad"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Снимок - активация НКМ
                new ()
                {
                    Description = "Снимок - активация НКМ",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [31161274-433d-45e3-8ed5-667559e2dd0e, } Агрегаты - состояние тахографа и навигация
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Агрегаты - состояние тахографа и навигация",
            Id = new Guid("31161274-433d-45e3-8ed5-667559e2dd0e"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [e34f933b-eae4-435f-9aad-eecf9af104ed, ] Агрегаты - состояние тахографа и навигация
                new ()
                {
                    // The aggregate kind for tachograph state and navigation uses the same seven
                    // Names as the snapshots: CreateDate, ModificationDate, EventId, Data,
                    // TachographId, CustomerId, Id. Every Guid except the shared Id Guid is its
                    // own, so by Guid it shares no field with any snapshot kind. EventId's
                    // Description refers to the last aggregate event rather than a snapshot event.
                    // Data is false/false here as in every other kind.
                    Description = "Дата создания",
                    Id = new Guid("e34f933b-eae4-435f-9aad-eecf9af104ed"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [36d03e0c-f87f-4607-8271-bde5971669cf, ] Агрегаты - состояние тахографа и навигация
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("36d03e0c-f87f-4607-8271-bde5971669cf"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [0d4ef2f8-7be5-43a9-8a26-c6713b7a2cc2, ] Агрегаты - состояние тахографа и навигация
                new ()
                {
                    Description = "ID последнего события агрегатов",
                    Id = new Guid("0d4ef2f8-7be5-43a9-8a26-c6713b7a2cc2"),
                    Order = true,
                    Where = true,
                    Name = "EventId",
                    EvaluatedValue = null
                },
                // [6a96e663-7c5d-4092-a49a-7b34572f95bb, ] Агрегаты - состояние тахографа и навигация
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("6a96e663-7c5d-4092-a49a-7b34572f95bb"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [342b9d8c-8e08-4a00-8c0b-0a602d8f1f61, ] Агрегаты - состояние тахографа и навигация
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("342b9d8c-8e08-4a00-8c0b-0a602d8f1f61"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [0d551139-7f20-42bd-b5d6-f672baea1660, ] Агрегаты - состояние тахографа и навигация
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("0d551139-7f20-42bd-b5d6-f672baea1660"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Агрегаты - состояние тахографа и навигация
                new ()
                {
                    Description = "Агрегаты - состояние тахографа и навигация",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [87803e5a-910e-43ce-adcb-257b8390893c, } История агрегатов - состояние тахографа и навигация
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "История агрегатов - состояние тахографа и навигация",
            Id = new Guid("87803e5a-910e-43ce-adcb-257b8390893c"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [89f05946-0113-4cfe-a999-60d7b7108a05, ] История агрегатов - состояние тахографа и навигация
                new ()
                {
                    // The aggregate history kind has seven fields in a different order from the
                    // aggregate kind: CreateDate, TachographId, Data, CustomerId,
                    // CustomerProfileId, EventId, Id. It has no ModificationDate. It adds
                    // CustomerProfileId (62a567ad), a Name used elsewhere only by the tachograph
                    // kind, under Guid ab1230cf. Code that read Fields by position would find
                    // EventId sixth here but third in the aggregate kind.
                    Description = "Дата создания",
                    Id = new Guid("89f05946-0113-4cfe-a999-60d7b7108a05"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [a9becc23-c6a1-4b52-9f66-e5dd109fe188, ] История агрегатов - состояние тахографа и навигация
                new ()
                {
                    Description = "ID тахографа",
                    Id = new Guid("a9becc23-c6a1-4b52-9f66-e5dd109fe188"),
                    Order = true,
                    Where = true,
                    Name = "TachographId",
                    EvaluatedValue = null
                },
                // [35493dcb-a8cc-48dd-95d6-c0ee3c8e2c9c, ] История агрегатов - состояние тахографа и навигация
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("35493dcb-a8cc-48dd-95d6-c0ee3c8e2c9c"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [8b142105-6784-4551-b160-527bc3a63990, ] История агрегатов - состояние тахографа и навигация
                new ()
                {
                    Description = "ID пользователя",
                    Id = new Guid("8b142105-6784-4551-b160-527bc3a63990"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [62a567ad-cb3d-4a7f-a437-81ed7a9ba40c, ] История агрегатов - состояние тахографа и навигация
                new ()
                {
                    Description = "ID профиля пользователя",
                    Id = new Guid("62a567ad-cb3d-4a7f-a437-81ed7a9ba40c"),
                    Order = true,
                    Where = true,
                    Name = "CustomerProfileId",
                    EvaluatedValue = null
                },
                // [69aadc61-5eb6-47e2-bcab-e701f94954cc, ] История агрегатов - состояние тахографа и навигация
                new ()
                {
                    Description = "ID последнего события агрегатов",
                    Id = new Guid("69aadc61-5eb6-47e2-bcab-e701f94954cc"),
                    Order = true,
                    Where = true,
                    Name = "EventId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] История агрегатов - состояние тахографа и навигация
                new ()
                {
                    Description = "История агрегатов - состояние тахографа и навигация",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [015428e1-3027-4b3e-82bc-efb3afda74bc, } Водитель
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Водитель",
            Id = new Guid("015428e1-3027-4b3e-82bc-efb3afda74bc"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [de792949-3a04-4a12-8852-f9e42df1813a, ] Водитель
                new ()
                {
                    // The driver kind has six fields, all true/true because none is named Data:
                    // CreateDate, ModificationDate, LastDriverCardId, LastDddFileId,
                    // Identification and Id. LastDriverCardId and LastDddFileId echo the driver
                    // card and DDD file kinds below. As with every field here, though, no entry
                    // holds a reference to another kind; the connection appears only in the Name
                    // strings.
                    Description = "Дата создания",
                    Id = new Guid("de792949-3a04-4a12-8852-f9e42df1813a"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [33d8b726-38b4-404e-9d52-3fe664dc99fd, ] Водитель
                new ()
                {
                    Description = "Дата модификации",
                    Id = new Guid("33d8b726-38b4-404e-9d52-3fe664dc99fd"),
                    Order = true,
                    Where = true,
                    Name = "ModificationDate",
                    EvaluatedValue = null
                },
                // [809202df-05d6-4815-a74e-457654563f09, ] Водитель
                new ()
                {
                    Description = "Идентификатор текущей карты водителя",
                    Id = new Guid("809202df-05d6-4815-a74e-457654563f09"),
                    Order = true,
                    Where = true,
                    Name = "LastDriverCardId",
                    EvaluatedValue = null
                },
                // [d09e39d9-c1da-42cd-a03b-a125c04e0524, ] Водитель
                new ()
                {
                    Description = "Идентификатор последнего DDD файла водителя",
                    Id = new Guid("d09e39d9-c1da-42cd-a03b-a125c04e0524"),
                    Order = true,
                    Where = true,
                    Name = "LastDddFileId",
                    EvaluatedValue = null
                },
                // [be887d6c-f7e0-47a7-8791-711f9dbb3c5f, ] Водитель
                new ()
                {
                    Description = "Глобальный идентификатор водителя",
                    Id = new Guid("be887d6c-f7e0-47a7-8791-711f9dbb3c5f"),
                    Order = true,
                    Where = true,
                    Name = "Identification",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Водитель
                new ()
                {
                    Description = "Водитель",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [0aaeb6da-dff6-4168-ac95-3cf4c6176069, } Водитель пользователя
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Водитель пользователя",
            Id = new Guid("0aaeb6da-dff6-4168-ac95-3cf4c6176069"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [88c59009-83b4-4698-85a4-9833b0a7938e, ] Водитель пользователя
                new ()
                {
                    // The customer driver kind has four fields: DriverId and CustomerId, plus
                    // CreateDate and Id. It has no ModificationDate and no Data, so all four are
                    // true/true. Its DriverId Guid c0eba1ea differs from the DriverId Guids in the
                    // driver card (bde21f3f), DDD file card (67242aeb) and DDD file (b9c64d33)
                    // kinds. Those four DriverId fields match by Name only.
                    Description = "Дата создания",
                    Id = new Guid("88c59009-83b4-4698-85a4-9833b0a7938e"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [c0eba1ea-4b56-49ae-bc94-5150fdc8b9c2, ] Водитель пользователя
                new ()
                {
                    Description = "Идентификатор водителя",
                    Id = new Guid("c0eba1ea-4b56-49ae-bc94-5150fdc8b9c2"),
                    Order = true,
                    Where = true,
                    Name = "DriverId",
                    EvaluatedValue = null
                },
                // [a37ad414-2d1e-40f5-bf69-49d5065c206b, ] Водитель пользователя
                new ()
                {
                    Description = "Идентификатор пользователя",
                    Id = new Guid("a37ad414-2d1e-40f5-bf69-49d5065c206b"),
                    Order = true,
                    Where = true,
                    Name = "CustomerId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Водитель пользователя
                new ()
                {
                    Description = "Водитель пользователя",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [2bb1acca-6334-41e4-a49c-9bcc1724b94a, } Карта водителя
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Карта водителя",
            Id = new Guid("2bb1acca-6334-41e4-a49c-9bcc1724b94a"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [ce99ffb1-0af4-43fa-af28-bece3de574f1, ] Карта водителя
                new ()
                {
                    // The driver card kind has five fields: CreateDate, DriverId, Data,
                    // PrevDriverCardId and Id. By its Description, PrevDriverCardId refers to the
                    // driver's previous card. This constructor only declares that field and gives
                    // it no value, so any chain of cards comes from the records that fill it. Data
                    // is false/false and the rest are true/true.
                    Description = "Дата создания",
                    Id = new Guid("ce99ffb1-0af4-43fa-af28-bece3de574f1"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [bde21f3f-377d-498d-b464-7ee30cd1e9ea, ] Карта водителя
                new ()
                {
                    Description = "Идентификатор водителя",
                    Id = new Guid("bde21f3f-377d-498d-b464-7ee30cd1e9ea"),
                    Order = true,
                    Where = true,
                    Name = "DriverId",
                    EvaluatedValue = null
                },
                // [1be9d122-aed2-4dd5-8400-1df42a1642de, ] Карта водителя
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("1be9d122-aed2-4dd5-8400-1df42a1642de"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [083550fa-195c-4542-917e-bb9fdb36bf58, ] Карта водителя
                new ()
                {
                    Description = "Идентификатор предыдущей карточки водителя",
                    Id = new Guid("083550fa-195c-4542-917e-bb9fdb36bf58"),
                    Order = true,
                    Where = true,
                    Name = "PrevDriverCardId",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Карта водителя
                new ()
                {
                    Description = "Карта водителя",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [8ea70d88-361a-4127-935b-548675d67eb6, } Карточка файла DDD водителя
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Карточка файла DDD водителя",
            Id = new Guid("8ea70d88-361a-4127-935b-548675d67eb6"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [3722ff36-1561-41b7-b16a-4d6818a51b03, ] Карточка файла DDD водителя
                new ()
                {
                    // The DDD file card kind is the smallest driver-related kind that has a Data
                    // field. Its four fields are CreateDate, DriverId, Data and Id, and Data alone
                    // is false/false. Apart from the shared Id Guid, all its Guids are its own, so
                    // none of its fields shares a Guid with the DDD file kind that follows,
                    // despite the similar Description.
                    Description = "Дата создания",
                    Id = new Guid("3722ff36-1561-41b7-b16a-4d6818a51b03"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [67242aeb-1a31-4663-a47f-3fdb48d8653b, ] Карточка файла DDD водителя
                new ()
                {
                    Description = "Идентификатор водителя",
                    Id = new Guid("67242aeb-1a31-4663-a47f-3fdb48d8653b"),
                    Order = true,
                    Where = true,
                    Name = "DriverId",
                    EvaluatedValue = null
                },
                // [b0ebbe4e-447f-4030-bc21-2cee229a5c69, ] Карточка файла DDD водителя
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("b0ebbe4e-447f-4030-bc21-2cee229a5c69"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Карточка файла DDD водителя
                new ()
                {
                    Description = "Карточка файла DDD водителя",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
        // [a7bb134e-4164-43e6-b784-d9fb3a0199f7, } Файл DDD водителя
        Schema.Objects.Add(new PostgreSqlSchemaObjectQuey
        {
            Description = "Файл DDD водителя",
            Id = new Guid("a7bb134e-4164-43e6-b784-d9fb3a0199f7"),
            IdentityFieldId = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"), // Id
            Fields =
            {
                // [f14ddb1c-17c4-44d7-9240-4476a481ea17, ] Файл DDD водителя
                new ()
                {
                    // The DDD file kind is the last entry added. Its five fields put Data second,
                    // ahead of DriverId and FileName, whereas the card kinds list DriverId before
                    // Data; the flags follow the usual Data split. After this Add the constructor
                    // returns and Schema holds all 23 kinds. Any exception thrown before this
                    // point leaves the type unusable for the rest of the process, because the
                    // runtime does not rerun a failed static constructor.
                    Description = "Дата создания",
                    Id = new Guid("f14ddb1c-17c4-44d7-9240-4476a481ea17"),
                    Order = true,
                    Where = true,
                    Name = "CreateDate",
                    EvaluatedValue = null
                },
                // [417ce1cc-a59a-42f7-9704-4dd14cc053fc, ] Файл DDD водителя
                new ()
                {
                    Description = "Данные",
                    Id = new Guid("417ce1cc-a59a-42f7-9704-4dd14cc053fc"),
                    Order = false,
                    Where = false,
                    Name = "Data",
                    EvaluatedValue = null
                },
                // [b9c64d33-597b-43f9-9d86-c2da2ecc745d, ] Файл DDD водителя
                new ()
                {
                    Description = "Идентификатор водителя",
                    Id = new Guid("b9c64d33-597b-43f9-9d86-c2da2ecc745d"),
                    Order = true,
                    Where = true,
                    Name = "DriverId",
                    EvaluatedValue = null
                },
                // [b902c007-836d-4651-9bd5-c9af5974d78b, ] Файл DDD водителя
                new ()
                {
                    Description = "Имя файла",
                    Id = new Guid("b902c007-836d-4651-9bd5-c9af5974d78b"),
                    Order = true,
                    Where = true,
                    Name = "FileName",
                    EvaluatedValue = null
                },
                // [4f414fbb-4b25-4691-80c3-9897fc5be61b, ] Файл DDD водителя
                new ()
                {
                    Description = "Файл DDD водителя",
                    Id = new Guid("4f414fbb-4b25-4691-80c3-9897fc5be61b"),
                    Order = true,
                    Where = true,
                    Name = "Id",
                    EvaluatedValue = null
                }
            }
        });
    }

    /// <summary>
    /// Информация о схеме.
    /// </summary>
    public static readonly PostgreSqlSchemaQueries Schema;

    #endregion
}

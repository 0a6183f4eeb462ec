/*
 * Stand-in for the GameBoost native service library (libGameBoost.so) and the servers behind it.
 *
 * It keeps the session's state in memory and answers with the result codes of
 * GameBoostPluginCSharp.ResultCode. What the library would report later is queued as callback
 * messages "OnName:payload", which GameBoost_Unity_GetMessage hands out one by one (an empty
 * string when none is left). The servers' data comes from gameboost-server.txt in the session
 * directory, one "name=value" a line:
 *   best_version, update_url, message   the app-version answer
 *   installed_version                   the installed version (else the platform data's file version)
 *   config.NAME=JSON                    a secure config
 *   vault.KEY=VALUE                     a vault item (a number when VALUE is one)
 *   igm.EVENT=IMAGE;IMAGE...            the in-game message for an event, each image
 *                                       "file|width|height|backdropARGB(hex)|action|data";
 *                                       a click inside an image gives its action and data
 *                                       and queues OnInGameMessagingMessageClosing
 * Without a best_version line or any config line, that answer is a DataAbsent error.
 * Sign-in accepts any principal and derives the player id and token from it; receipt redemption
 * is refused; nothing is ever pushed. GameBoost_Test_QueueMessage lets a test queue a message of
 * its own.
 */
#include <ctype.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

enum
{
    OK = 0, INVALID_AUTH = 3, INVALID_REQUEST = 6, OUT_OF_RANGE = 7, NULL_ARGUMENT = 8,
    INVALID_ARGUMENT = 9, NOT_BEGUN = 11, ALREADY_BEGUN = 12, NOT_ALLOWED = 13, FILE_ACCESS_ERROR = 15,
    DATA_ABSENT = 65537, NO_SUCH_VAULT_RECORD = 131073, NO_MESSAGE = 163841, BAD_CLICK = 163842
};

/* Log priorities, as EGameBoostNativeLogLevel. */
enum { LOG_ERROR = 3, LOG_WARNING = 4, LOG_INFO = 6, LOG_DEBUG = 7, LOG_TRACE = 8 };

/* EGameBoostAppVersionComparison */
enum { VERSION_SAME, VERSION_LESSER, VERSION_GREATER, VERSION_DIFFERENT };

#define DEVEL_FLAGS_KNOWN 0xFF
#define DEVEL_FLAG_ALWAYS_SHOW_IN_GAME_MESSAGES (1 << 5)

/* A growing text buffer. */
typedef struct { char *s; size_t n, cap; } Buf;

static void buf_add(Buf *b, const char *text)
{
    size_t len = strlen(text);
    if (b->n + len + 1 > b->cap)
    {
        b->cap = (b->n + len + 1) * 2;
        b->s = realloc(b->s, b->cap);
    }
    memcpy(b->s + b->n, text, len + 1);
    b->n += len;
}

static void buf_addf(Buf *b, const char *format, ...)
{
    char small[256];
    va_list args;
    va_start(args, format);
    int len = vsnprintf(small, sizeof small, format, args);
    va_end(args);
    if (len < (int)sizeof small)
    {
        buf_add(b, small);
        return;
    }
    char *large = malloc(len + 1);
    va_start(args, format);
    vsnprintf(large, len + 1, format, args);
    va_end(args);
    buf_add(b, large);
    free(large);
}

/* Appends text as a quoted JSON string. */
static void buf_json(Buf *b, const char *text)
{
    buf_add(b, "\"");
    for (const unsigned char *c = (const unsigned char *)(text ? text : ""); *c; c++)
    {
        if (*c == '"' || *c == '\\')
            buf_addf(b, "\\%c", *c);
        else if (*c < 0x20)
            buf_addf(b, "\\u%04x", *c);
        else
            buf_addf(b, "%c", *c);
    }
    buf_add(b, "\"");
}

static char *copy(const char *text)
{
    return (text && *text) ? strdup(text) : NULL;
}

static void set_text(char **field, const char *text)
{
    free(*field);
    *field = copy(text);
}

/* A named entry: a server file line, a vault item, a blob, a notification type, a shown event. */
typedef struct Item
{
    char *key;
    char *text;
    long long number;
    int isNumber;
    int version;
    struct Item *next;
} Item;

static Item *item_find(Item *list, const char *key)
{
    for (; list; list = list->next)
        if (strcmp(list->key, key) == 0)
            return list;
    return NULL;
}

static Item *item_put(Item **list, const char *key)
{
    Item *item = item_find(*list, key);
    if (item)
        return item;
    item = calloc(1, sizeof *item);
    item->key = strdup(key);
    Item **end = list;
    while (*end)
        end = &(*end)->next;
    *end = item;
    return item;
}

static void item_remove(Item **list, const char *key)
{
    for (; *list; list = &(*list)->next)
    {
        if (strcmp((*list)->key, key) == 0)
        {
            Item *gone = *list;
            *list = gone->next;
            free(gone->key);
            free(gone->text);
            free(gone);
            return;
        }
    }
}

static void items_free(Item **list)
{
    while (*list)
        item_remove(list, (*list)->key);
}

/* Session state */
static int begun;
static char *sessionDirectory;
static char *platformFileVersion, *platformLanguage, *platformCountry;
static char *overrideLanguage, *overrideCountry;
static int overrideTimeZoneMs = INT_MIN;
static int develFlags, logLevel = LOG_WARNING;
static char *develConfig;
static int serverLoaded;
static Item *server, *vault, *blobs, *notificationTypes, *shownEvents;

/* The callback queue */
typedef struct Message { char *text; struct Message *next; } Message;
static Message *queueHead, *queueTail;

/* Adds a message to the queue, taking over its text. */
static void queue_text(char *text)
{
    Message *message = calloc(1, sizeof *message);
    message->text = text;
    if (queueTail)
        queueTail->next = message;
    else
        queueHead = message;
    queueTail = message;
}

static void queue(const char *name, Buf *payload)
{
    Buf text = {0};
    buf_addf(&text, "%s:%s", name, payload->s);
    free(payload->s);
    queue_text(text.s);
}

static void queue_error(const char *name, int resultCode)
{
    Buf payload = {0};
    buf_addf(&payload, "{\"fromNetwork\":1,\"resultCode\":%d}", resultCode);
    queue(name, &payload);
}

static void native_log(int priority, const char *format, ...)
{
    if (priority > logLevel)
        return;
    char text[1024];
    va_list args;
    va_start(args, format);
    vsnprintf(text, sizeof text, format, args);
    va_end(args);
    Buf payload = {0};
    buf_add(&payload, "{\"text\":");
    buf_json(&payload, text);
    buf_addf(&payload, ",\"priority\":%d}", priority);
    queue("OnNativeLog", &payload);
}

static const char *server_get(const char *name)
{
    Item *item = item_find(server, name);
    return item ? item->text : NULL;
}

/* Reads gameboost-server.txt from the session directory; serverLoaded tells whether there was one. */
static void load_server(void)
{
    items_free(&server);
    Buf path = {0};
    buf_addf(&path, "%s/gameboost-server.txt", sessionDirectory);
    FILE *file = fopen(path.s, "r");
    serverLoaded = file != NULL;
    if (!file)
        native_log(LOG_WARNING, "No server data at %s", path.s);
    free(path.s);
    if (!file)
        return;
    char line[8192];
    while (fgets(line, sizeof line, file))
    {
        line[strcspn(line, "\r\n")] = 0;
        char *equals = strchr(line, '=');
        if (!equals)
            continue;
        *equals = 0;
        set_text(&item_put(&server, line)->text, equals + 1);
    }
    fclose(file);
}

/* Reads one numeric component of a version; 0 when it is not a number. */
static int version_part(const char **version, long *value)
{
    char *end;
    *value = 0;
    if (**version == 0)
        return 1;
    if (!isdigit((unsigned char)**version))
        return 0;
    *value = strtol(*version, &end, 10);
    if (*end == '.')
        end++;
    else if (*end)
        return 0;
    *version = end;
    return 1;
}

static int compare_versions(const char *installed, const char *best)
{
    const char *a = installed, *b = best;
    long x, y;
    while (*a || *b)
    {
        if (!version_part(&a, &x) || !version_part(&b, &y))
            return strcmp(installed, best) == 0 ? VERSION_SAME : VERSION_DIFFERENT;
        if (x != y)
            return x < y ? VERSION_LESSER : VERSION_GREATER;
    }
    return VERSION_SAME;
}

static void send_app_version(void)
{
    const char *best = server_get("best_version");
    if (!serverLoaded || !best)
    {
        queue_error("OnAppVersionError", DATA_ABSENT);
        return;
    }
    const char *installed = server_get("installed_version");
    if (!installed)
        installed = platformFileVersion ? platformFileVersion : "";
    Buf payload = {0};
    buf_add(&payload, "{\"fromNetwork\":1,\"installedVersion\":");
    buf_json(&payload, installed);
    buf_add(&payload, ",\"bestVersion\":");
    buf_json(&payload, best);
    buf_addf(&payload, ",\"comparison\":%d,\"updateURL\":", compare_versions(installed, best));
    buf_json(&payload, server_get("update_url"));
    buf_add(&payload, ",\"message\":");
    buf_json(&payload, server_get("message"));
    buf_add(&payload, "}");
    queue("OnAppVersionFound", &payload);
}

static void send_secure_configs(void)
{
    Item *config = server;
    while (config && strncmp(config->key, "config.", 7) != 0)
        config = config->next;
    if (!serverLoaded || !config)
    {
        queue_error("OnSecureConfigError", DATA_ABSENT);
        return;
    }
    Buf payload = {0};
    const char *separator = "";
    buf_add(&payload, "{\"fromNetwork\":1,\"values\":{");
    for (Item *item = server; item; item = item->next)
    {
        if (strncmp(item->key, "config.", 7) != 0)
            continue;
        buf_add(&payload, separator);
        buf_json(&payload, item->key + 7);
        buf_add(&payload, ":");
        buf_json(&payload, item->text);
        separator = ",";
    }
    buf_add(&payload, "}}");
    queue("OnSecureConfigsFound", &payload);
}

static void send_inventory(void)
{
    Buf payload = {0};
    const char *separator = "";
    buf_add(&payload, "{\"fromNetwork\":1,\"values\":[");
    for (Item *item = vault; item; item = item->next)
    {
        buf_add(&payload, separator);
        buf_add(&payload, "{\"key\":");
        buf_json(&payload, item->key);
        buf_add(&payload, ",\"value\":");
        if (item->isNumber)
            buf_addf(&payload, "%lld", item->number);
        else
            buf_json(&payload, item->text);
        buf_addf(&payload, ",\"version\":%d}", item->version);
        separator = ",";
    }
    buf_add(&payload, "]}");
    queue("OnVaultInventoryUpdated", &payload);
}

/* PRS: the player id and token are derived from what signs in. */
static unsigned long long hash(const char *text, unsigned long long h)
{
    for (; text && *text; text++)
    {
        h ^= (unsigned char)*text;
        h *= 1099511628211ULL;
    }
    return h;
}

static void make_token(long long playerId, char token[32])
{
    char id[16];
    snprintf(id, sizeof id, "%012llx", playerId);
    snprintf(token, 32, "%s-%08llx", id, hash(id, 0x9E3779B97F4A7C15ULL) & 0xFFFFFFFFULL);
}

/* Gives the player id of a token this stand-in issued; 0 when it did not. */
static int token_player(const char *token, long long *playerId)
{
    char expected[32];
    if (!token || strlen(token) != 21 || sscanf(token, "%12llx", playerId) != 1)
        return 0;
    make_token(*playerId, expected);
    return strcmp(expected, token) == 0;
}

static void send_auth_success(long long playerId)
{
    char token[32];
    make_token(playerId, token);
    Buf payload = {0};
    buf_addf(&payload, "{\"prsPlayerId\":%lld,\"prsAuthToken\":", playerId);
    buf_json(&payload, token);
    buf_add(&payload, "}");
    queue("OnPRSAuthSuccess", &payload);
}

/* In-game messaging: the structs the C# side reads, packed as it declares them. */
#pragma pack(push, 1)
typedef struct { int width, height, backdropColorARGB; char *filename; int filenameLength; } MessageImage;
typedef struct { MessageImage *images; int imageCount; } InGameMessage;
typedef struct { int resultCode; char *action; int actionLength; char *data; int dataLength; } ClickResult;
#pragma pack(pop)

static InGameMessage shownMessage;
static char **imageActions, **imageData;
static int messageShowing;

static void free_message(void)
{
    for (int i = 0; i < shownMessage.imageCount; i++)
    {
        free(shownMessage.images[i].filename);
        free(imageActions[i]);
        free(imageData[i]);
    }
    free(shownMessage.images);
    free(imageActions);
    free(imageData);
    memset(&shownMessage, 0, sizeof shownMessage);
    imageActions = imageData = NULL;
    messageShowing = 0;
}

enum { TYPES_ADD, TYPES_REMOVE, TYPES_REPLACE };

/* Adds, removes or replaces the notification types of a comma-separated list. */
static int change_notification_types(const char *csv, int change)
{
    if (!begun)
        return NOT_BEGUN;
    if (!csv)
        return NULL_ARGUMENT;
    if (change == TYPES_REPLACE)
        items_free(&notificationTypes);
    char *names = strdup(csv), *rest = names, *name;
    while ((name = strsep(&rest, ",")))
    {
        if (!*name)
            continue;
        if (change == TYPES_REMOVE)
            item_remove(&notificationTypes, name);
        else
            item_put(&notificationTypes, name);
    }
    free(names);
    Buf list = {0};
    buf_add(&list, "");
    for (Item *item = notificationTypes; item; item = item->next)
        buf_addf(&list, "%s%s", item->key, item->next ? "," : "");
    native_log(LOG_INFO, "Notification types: %s", list.s);
    free(list.s);
    return OK;
}

/* Exported functions */

int GameBoost_NOP(void)
{
    return OK;
}

int GameBoost_Unity_Init(int platform)
{
    native_log(LOG_DEBUG, "Init for platform %d", platform);
    return OK;
}

int GameBoost_Unity_SetPlatformData(const char *osVersion, int osVersionLength, const char *deviceId, int deviceIdLength, long long deviceData,
                                    int screenWidth, int screenHeight, const char *fileVersion, int fileVersionLength)
{
    set_text(&platformFileVersion, fileVersion);
    native_log(LOG_DEBUG, "Platform %s, screen %dx%d, version %s", osVersion ? osVersion : "", screenWidth, screenHeight, fileVersion ? fileVersion : "");
    return OK;
}

int GameBoost_SetPlatformLanguage(const char *language, int length)
{
    set_text(&platformLanguage, language);
    return OK;
}

int GameBoost_SetPlatformCountry(const char *country, int length)
{
    set_text(&platformCountry, country);
    return OK;
}

int GameBoost_SetPlatformTimeZoneMs(int timeZoneMs)
{
    native_log(LOG_DEBUG, "Platform time zone %d ms", timeZoneMs);
    return OK;
}

int GameBoost_SetOverrideCountry(const char *country, int length)
{
    set_text(&overrideCountry, country);
    native_log(LOG_INFO, "Country: %s", overrideCountry ? overrideCountry : (platformCountry ? platformCountry : ""));
    return OK;
}

int GameBoost_SetOverrideLanguage(const char *language, int length)
{
    set_text(&overrideLanguage, language);
    native_log(LOG_INFO, "Language: %s", overrideLanguage ? overrideLanguage : (platformLanguage ? platformLanguage : ""));
    return OK;
}

int GameBoost_SetOverrideTimeZoneMs(int timeZoneMs)
{
    overrideTimeZoneMs = timeZoneMs;
    if (timeZoneMs == INT_MIN)
        native_log(LOG_INFO, "Time zone override cleared");
    else
        native_log(LOG_INFO, "Time zone: %d ms", timeZoneMs);
    return OK;
}

int GameBoost_Devel_SetFlags(int flags)
{
    if (flags & ~DEVEL_FLAGS_KNOWN)
        return NOT_ALLOWED;
    develFlags = flags;
    native_log(LOG_INFO, "Devel flags: 0x%x", flags);
    return OK;
}

int GameBoost_Devel_SetLogLevel(int level)
{
    if (level < 0 || level > LOG_TRACE)
        return OUT_OF_RANGE;
    logLevel = level;
    return OK;
}

int GameBoost_Devel_LoadConfigString(const char *config, int length)
{
    if (!config)
        return NULL_ARGUMENT;
    set_text(&develConfig, config);
    native_log(LOG_INFO, "Devel config: %s", config);
    return OK;
}

int GameBoost_Devel_LoadConfigFile(const char *filename, int length)
{
    if (!filename)
        return NULL_ARGUMENT;
    FILE *file = fopen(filename, "r");
    if (!file)
        return FILE_ACCESS_ERROR;
    Buf config = {0};
    char chunk[1024];
    buf_add(&config, "");
    while (fgets(chunk, sizeof chunk, file))
        buf_add(&config, chunk);
    fclose(file);
    int result = GameBoost_Devel_LoadConfigString(config.s, (int)config.n);
    free(config.s);
    return result;
}

int GameBoost_Unity_BeginSession(const char *directory, int directoryLength, const char *wtAppID, int wtAppIDLength, const char *SKU, int SKULength,
                                 int initFlags, const char *language, int languageLength, const char *country, int countryLength, int timeZoneMs)
{
    struct stat info;
    if (begun)
        return ALREADY_BEGUN;
    if (!directory)
        return NULL_ARGUMENT;
    if (stat(directory, &info) != 0 || !S_ISDIR(info.st_mode) || access(directory, W_OK) != 0)
        return FILE_ACCESS_ERROR;
    begun = 1;
    set_text(&sessionDirectory, directory);
    if (language && *language)
        set_text(&overrideLanguage, language);
    if (country && *country)
        set_text(&overrideCountry, country);
    if (timeZoneMs != -1)
        overrideTimeZoneMs = timeZoneMs;
    native_log(LOG_INFO, "Session begun in %s for %s", directory, wtAppID ? wtAppID : "");

    load_server();
    items_free(&vault);
    items_free(&blobs);
    items_free(&shownEvents);
    for (Item *line = server; line; line = line->next)
    {
        if (strncmp(line->key, "vault.", 6) != 0)
            continue;
        Item *item = item_put(&vault, line->key + 6);
        char *end;
        item->number = strtoll(line->text, &end, 10);
        item->isNumber = *line->text && *end == 0;
        set_text(&item->text, line->text);
        item->version = 1;
    }
    send_app_version();
    send_secure_configs();
    return OK;
}

int GameBoost_Unity_EndSession(void)
{
    if (!begun)
        return NOT_BEGUN;
    begun = 0;
    free_message();
    native_log(LOG_INFO, "Session ended");
    return OK;
}

int GameBoost_NetworkRefresh(void)
{
    if (!begun)
        return NOT_BEGUN;
    load_server();
    send_app_version();
    send_secure_configs();
    return OK;
}

int GameBoost_Test_QueueMessage(const char *message)
{
    queue_text(strdup(message));
    return OK;
}

/* The next queued message, valid until the next call; an empty string when none is left. */
const char *GameBoost_Unity_GetMessage(void)
{
    static char *current;
    free(current);
    current = NULL;
    if (!queueHead)
        return "";
    Message *message = queueHead;
    queueHead = message->next;
    if (!queueHead)
        queueTail = NULL;
    current = message->text;
    free(message);
    return current;
}

int GameBoost_PRS_Auth(const char *prsNamespace, int prsNamespaceLength, int principalType, const char *principal, int principalLength,
                       const char *password, int passwordLength)
{
    if (!begun)
        return NOT_BEGUN;
    if (!prsNamespace)
        return NULL_ARGUMENT;
    if (principalType < 1 || principalType > 4 || (principalType != 4 && !(principal && *principal)))
        return INVALID_ARGUMENT;
    /* An anonymous player is the same player for the same session directory. */
    const char *who = principalType == 4 ? sessionDirectory : principal;
    char type[2] = { (char)('0' + principalType), 0 };
    long long playerId = (long long)(hash(who, hash(type, hash(prsNamespace, 14695981039346656037ULL))) & 0xFFFFFFFFFFFFULL);
    send_auth_success(playerId);
    return OK;
}

int GameBoost_PRS_Update_Profile(const char *prsNamespace, int prsNamespaceLength, const char *token, int tokenLength, int principalType,
                                 const char *principal, int principalLength, const char *password, int passwordLength)
{
    long long playerId;
    if (!begun)
        return NOT_BEGUN;
    if (!prsNamespace || !token || !principal)
        return NULL_ARGUMENT;
    if (principalType < 1 || principalType > 4)
        return INVALID_ARGUMENT;
    if (!token_player(token, &playerId))
        queue_error("OnPRSAuthError", INVALID_AUTH);
    else
        send_auth_success(playerId);
    return OK;
}

int GameBoost_PRS_GetPlayerId(const char *token, int tokenLength, long long *playerId)
{
    *playerId = 0;
    if (!token)
        return NULL_ARGUMENT;
    return token_player(token, playerId) ? OK : INVALID_AUTH;
}

int GameBoost_Vault_AsyncGetInventory(const char *token, int tokenLength)
{
    long long playerId;
    if (!begun)
        return NOT_BEGUN;
    if (!token_player(token, &playerId))
        queue_error("OnVaultGetInventoryError", INVALID_AUTH);
    else
        send_inventory();
    return OK;
}

int GameBoost_Vault_AsyncRedeemIAPReceipt(const char *token, int tokenLength, const char *provider, int providerLength,
                                          const char *receipt, int receiptLength, const char *signature, int signatureLength)
{
    if (!begun)
        return NOT_BEGUN;
    native_log(LOG_WARNING, "Receipt from %s refused", provider ? provider : "");
    queue_error("OnVaultIapReceiptError", INVALID_REQUEST);
    return OK;
}

/* The vault item to change, or NULL after queueing the error when the version does not match. */
static Item *vault_item_to_change(const char *key, int currentVersion)
{
    Item *item = item_find(vault, key);
    if (currentVersion != -1 && (item ? item->version : 0) != currentVersion)
    {
        queue_error("OnVaultModifyInventoryError", INVALID_ARGUMENT);
        return NULL;
    }
    return item ? item : item_put(&vault, key);
}

int GameBoost_Unity_SetVaultStringValue(const char *key, int keyLength, const char *value, int valueLength, int currentVersion)
{
    if (!begun)
        return NOT_BEGUN;
    if (!key || !value)
        return NULL_ARGUMENT;
    Item *item = vault_item_to_change(key, currentVersion);
    if (item)
    {
        set_text(&item->text, value);
        item->isNumber = 0;
        item->version++;
        send_inventory();
    }
    return OK;
}

int GameBoost_Unity_SetVaultNumberValue(const char *key, int keyLength, long long value, int currentVersion)
{
    if (!begun)
        return NOT_BEGUN;
    if (!key)
        return NULL_ARGUMENT;
    Item *item = vault_item_to_change(key, currentVersion);
    if (item)
    {
        item->number = value;
        item->isNumber = 1;
        item->version++;
        send_inventory();
    }
    return OK;
}

int GameBoost_Unity_DecrementVaultValue(const char *key, int keyLength, long long byAmount, int currentVersion)
{
    if (!begun)
        return NOT_BEGUN;
    if (!key)
        return NULL_ARGUMENT;
    Item *existing = item_find(vault, key);
    if (!existing || !existing->isNumber)
    {
        queue_error("OnVaultModifyInventoryError", NO_SUCH_VAULT_RECORD);
        return OK;
    }
    Item *item = vault_item_to_change(key, currentVersion);
    if (item)
    {
        item->number -= byAmount;
        item->version++;
        send_inventory();
    }
    return OK;
}

int GameBoost_Vault_AsyncGetBlobKeys(const char *token, int tokenLength)
{
    long long playerId;
    if (!begun)
        return NOT_BEGUN;
    if (!token_player(token, &playerId))
    {
        queue_error("OnGetVaultBlobKeysError", INVALID_AUTH);
        return OK;
    }
    Buf payload = {0};
    buf_add(&payload, "{\"keys\":[");
    for (Item *blob = blobs; blob; blob = blob->next)
    {
        buf_json(&payload, blob->key);
        if (blob->next)
            buf_add(&payload, ",");
    }
    buf_add(&payload, "]}");
    queue("OnVaultBlobKeysRetrieved", &payload);
    return OK;
}

int GameBoost_Vault_AsyncGetBlob(const char *token, int tokenLength, const char *key, int keyLength)
{
    long long playerId;
    if (!begun)
        return NOT_BEGUN;
    if (!key)
        return NULL_ARGUMENT;
    Item *blob = item_find(blobs, key);
    if (!token_player(token, &playerId) || !blob)
    {
        queue_error("OnGetVaultBlobError", blob ? INVALID_AUTH : NO_SUCH_VAULT_RECORD);
        return OK;
    }
    Buf payload = {0};
    buf_add(&payload, "{\"key\":");
    buf_json(&payload, blob->key);
    buf_add(&payload, ",\"value\":");
    buf_json(&payload, blob->text);
    buf_addf(&payload, ",\"version\":%d}", blob->version);
    queue("OnVaultBlobRetrieved", &payload);
    return OK;
}

int GameBoost_Vault_AsyncSetBlob(const char *token, int tokenLength, const char *key, int keyLength, const char *value, int valueLength, int currentVersion)
{
    long long playerId;
    if (!begun)
        return NOT_BEGUN;
    if (!key || !value)
        return NULL_ARGUMENT;
    Item *blob = item_find(blobs, key);
    if (!token_player(token, &playerId) || (currentVersion != -1 && (blob ? blob->version : 0) != currentVersion))
    {
        queue_error("OnSetVaultBlobError", token_player(token, &playerId) ? INVALID_ARGUMENT : INVALID_AUTH);
        return OK;
    }
    blob = item_put(&blobs, key);
    set_text(&blob->text, value);
    blob->version++;
    Buf payload = {0};
    buf_add(&payload, "{\"key\":");
    buf_json(&payload, key);
    buf_add(&payload, "}");
    queue("OnVaultBlobSet", &payload);
    return OK;
}

int GameBoost_Unity_RegisterForNotifications(const char *types, int length)
{
    return change_notification_types(types, TYPES_ADD);
}

int GameBoost_Unity_UnregisterFromNotifications(const char *types, int length)
{
    return change_notification_types(types, TYPES_REMOVE);
}

int GameBoost_Unity_SetNotificationTypes(const char *types, int length)
{
    return change_notification_types(types, TYPES_REPLACE);
}

/* The message for an event, shown once a session unless the devel flag asks for always. */
InGameMessage *GameBoost_InGameMessaging_GetMessageForEvent(const char *event, int length)
{
    if (!begun || !event)
        return NULL;
    Buf name = {0};
    buf_addf(&name, "igm.%s", event);
    const char *definition = server_get(name.s);
    free(name.s);
    if (!definition || (item_find(shownEvents, event) && !(develFlags & DEVEL_FLAG_ALWAYS_SHOW_IN_GAME_MESSAGES)))
        return NULL;
    item_put(&shownEvents, event);
    free_message();

    char *images = strdup(definition), *rest = images, *image;
    while ((image = strsep(&rest, ";")))
    {
        char *fields[6] = { "", "0", "0", "0", "", "" }, *field;
        for (int i = 0; i < 6 && (field = strsep(&image, "|")); i++)
            fields[i] = field;
        int index = shownMessage.imageCount++;
        shownMessage.images = realloc(shownMessage.images, shownMessage.imageCount * sizeof *shownMessage.images);
        imageActions = realloc(imageActions, shownMessage.imageCount * sizeof *imageActions);
        imageData = realloc(imageData, shownMessage.imageCount * sizeof *imageData);
        MessageImage *target = &shownMessage.images[index];
        Buf filename = {0};
        buf_addf(&filename, fields[0][0] == '/' ? "%s%s" : "%s/%s", fields[0][0] == '/' ? "" : sessionDirectory, fields[0]);
        target->filename = filename.s;
        target->filenameLength = (int)filename.n;
        target->width = atoi(fields[1]);
        target->height = atoi(fields[2]);
        target->backdropColorARGB = (int)strtoul(fields[3], NULL, 16);
        imageActions[index] = strdup(fields[4]);
        imageData[index] = strdup(fields[5]);
    }
    free(images);
    messageShowing = 1;
    native_log(LOG_INFO, "In-game message for %s", event);
    return &shownMessage;
}

ClickResult *GameBoost_InGameMessaging_NotifyImageClicked(int imageIndex, int x, int y)
{
    ClickResult *result = calloc(1, sizeof *result);
    const char *action = "", *data = "";
    if (!messageShowing)
        result->resultCode = NO_MESSAGE;
    else if (imageIndex < 0 || imageIndex >= shownMessage.imageCount)
        result->resultCode = OUT_OF_RANGE;
    else if (x < 0 || y < 0 || x >= shownMessage.images[imageIndex].width || y >= shownMessage.images[imageIndex].height)
        result->resultCode = BAD_CLICK;
    else
    {
        action = imageActions[imageIndex];
        data = imageData[imageIndex];
        /* The message has served its purpose: the library asks the app to close it. */
        queue_text(strdup("OnInGameMessagingMessageClosing:"));
    }
    result->action = strdup(action);
    result->actionLength = (int)strlen(action);
    result->data = strdup(data);
    result->dataLength = (int)strlen(data);
    return result;
}

void GameBoost_InGameMessaging_FreeClickResult(ClickResult *result)
{
    if (!result)
        return;
    free(result->action);
    free(result->data);
    free(result);
}

int GameBoost_InGameMessaging_NotifyMessageClosed(void)
{
    if (!begun)
        return NOT_BEGUN;
    if (!messageShowing)
        return NO_MESSAGE;
    free_message();
    native_log(LOG_INFO, "In-game message closed");
    return OK;
}

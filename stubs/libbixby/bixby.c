/*
 * Stand-in for the native libbixby.so and the assistant service behind it. It keeps the app's
 * callbacks, hands out request handles, and stores the answers the app gives. The
 * bixby_stub_* exports play the service's side: they send requests and read back answers.
 */
#include <limits.h>
#include <stdlib.h>
#include <string.h>

#define BIXBY_ERROR_NONE 0
#define BIXBY_ERROR_INVALID_STATE (INT_MIN | 0x01)
#define BIXBY_ERROR_INVALID_PARAMETER (INT_MIN | 0x02)

typedef void (*state_request_cb)(void *handle, void *user_data);
typedef void (*action_execution_cb)(void *handle, void *parameters, void *user_data);

struct action {
    char *id;
    action_execution_cb callback;
    void *user_data;
    struct action *next;
};

/* The service's request number n is requests[n - 1]; the handle the app gets is that record's
 * address, as a real service's would be. State requests have no action id. */
struct request {
    char *action_id;
    char *answer;
};

static int initialized;
static state_request_cb state_callback;
static void *state_user_data;
static struct action *actions;
static struct request **requests;
static int request_count;

int bixby_initialize(void)
{
    initialized = 1;
    return BIXBY_ERROR_NONE;
}

int bixby_deinitialize(void)
{
    if (!initialized)
        return BIXBY_ERROR_INVALID_STATE;
    while (actions) {
        struct action *next = actions->next;
        free(actions->id);
        free(actions);
        actions = next;
    }
    state_callback = NULL;
    initialized = 0;
    return BIXBY_ERROR_NONE;
}

int bixby_set_app_state_request_cb(state_request_cb callback, void *user_data)
{
    if (!initialized)
        return BIXBY_ERROR_INVALID_STATE;
    if (!callback)
        return BIXBY_ERROR_INVALID_PARAMETER;
    state_callback = callback;
    state_user_data = user_data;
    return BIXBY_ERROR_NONE;
}

int bixby_unset_app_state_request_cb(void)
{
    if (!initialized)
        return BIXBY_ERROR_INVALID_STATE;
    state_callback = NULL;
    return BIXBY_ERROR_NONE;
}

static struct action **find_action(const char *id)
{
    struct action **a = &actions;
    while (*a && strcmp((*a)->id, id) != 0)
        a = &(*a)->next;
    return a;
}

int bixby_set_action_execution_cb(const char *action_id, action_execution_cb callback, void *user_data)
{
    if (!initialized)
        return BIXBY_ERROR_INVALID_STATE;
    if (!action_id || !callback)
        return BIXBY_ERROR_INVALID_PARAMETER;
    struct action **a = find_action(action_id);
    if (!*a) {
        *a = calloc(1, sizeof **a);
        (*a)->id = strdup(action_id);
    }
    (*a)->callback = callback;
    (*a)->user_data = user_data;
    return BIXBY_ERROR_NONE;
}

int bixby_unset_action_execution_cb(const char *action_id)
{
    if (!initialized)
        return BIXBY_ERROR_INVALID_STATE;
    if (!action_id)
        return BIXBY_ERROR_INVALID_PARAMETER;
    struct action **a = find_action(action_id);
    if (*a) {
        struct action *found = *a;
        *a = found->next;
        free(found->id);
        free(found);
    }
    return BIXBY_ERROR_NONE;
}

/* The request behind a handle that was handed out for this kind and is not yet answered. */
static struct request *find_request(void *handle, int is_action)
{
    struct request *r = NULL;
    for (int i = 0; i < request_count && !r; i++)
        if (requests[i] == handle)
            r = requests[i];
    if (!r || r->answer || (r->action_id != NULL) != is_action)
        return NULL;
    return r;
}

static int complete(void *handle, int is_action, const char *answer)
{
    if (!initialized)
        return BIXBY_ERROR_INVALID_STATE;
    struct request *r = find_request(handle, is_action);
    if (!r || !answer)
        return BIXBY_ERROR_INVALID_PARAMETER;
    r->answer = strdup(answer);
    return BIXBY_ERROR_NONE;
}

int bixby_complete_app_state_request(void *handle, const char *app_state)
{
    return complete(handle, 0, app_state);
}

int bixby_complete_action_execution(void *handle, const char *result)
{
    return complete(handle, 1, result);
}

int bixby_get_action_name(void *handle, char **action_id)
{
    if (!initialized)
        return BIXBY_ERROR_INVALID_STATE;
    struct request *r = find_request(handle, 1);
    if (!r || !action_id)
        return BIXBY_ERROR_INVALID_PARAMETER;
    *action_id = strdup(r->action_id);
    return BIXBY_ERROR_NONE;
}

/* Records a new request and returns its number. */
static int new_request(const char *action_id)
{
    requests = realloc(requests, (request_count + 1) * sizeof *requests);
    requests[request_count] = calloc(1, sizeof **requests);
    requests[request_count]->action_id = action_id ? strdup(action_id) : NULL;
    return ++request_count;
}

int bixby_stub_send_app_state_request(void)
{
    if (!state_callback)
        return 0;
    int n = new_request(NULL);
    state_callback(requests[n - 1], state_user_data);
    return n;
}

int bixby_stub_send_action_request(const char *action_id, void *parameters)
{
    struct action *a = action_id ? *find_action(action_id) : NULL;
    if (!a)
        return 0;
    int n = new_request(action_id);
    a->callback(requests[n - 1], parameters, a->user_data);
    return n;
}

char *bixby_stub_get_answer(int request)
{
    if (request < 1 || request > request_count || !requests[request - 1]->answer)
        return NULL;
    return strdup(requests[request - 1]->answer);
}

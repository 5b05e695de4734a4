/*
 * Stand-in for the native half of IHIS2.dll, which is not in these sources; built as libIHIS2.so.
 * It stands in for the card reader (the card is the XML file named by the environment variable
 * IHIS2_CARD) and for the online service (GetData and SetData answer with what they received),
 * and does the plain work of the native helpers for real: buffers, copies, BCD and wcscpy_s.
 *
 * Replies are UTF-16. A call with *size 0 does the work, keeps the reply, writes its length in
 * chars with the terminator to *size and returns its code; a call with a size copies the kept
 * reply into xmlData and returns the same code.
 */
#include <errno.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

#define STUB_ERROR (-1)

static wchar16 *reply;
static size_t reply_len, reply_cap;
static int reply_code;

static unsigned char *open_handles;
static int last_handle;

static int selected_application;

static void put(wchar16 c)
{
	if (reply_len + 1 >= reply_cap) {
		reply_cap = reply_cap ? reply_cap * 2 : 256;
		reply = realloc(reply, reply_cap * sizeof *reply);
	}
	reply[reply_len++] = c;
	reply[reply_len] = 0;
}

static void put_text(const char *format, ...)
{
	char text[256];
	va_list args;
	va_start(args, format);
	vsnprintf(text, sizeof text, format, args);
	va_end(args);
	for (const char *p = text; *p; p++)
		put((unsigned char)*p);
}

static void put_escaped(const wchar16 *s)
{
	for (; s && *s; s++) {
		if (*s == '<')
			put_text("&lt;");
		else if (*s == '>')
			put_text("&gt;");
		else if (*s == '&')
			put_text("&amp;");
		else
			put(*s);
	}
}

static void put_utf8(const unsigned char *s, size_t n)
{
	size_t i = (n >= 3 && s[0] == 0xEF && s[1] == 0xBB && s[2] == 0xBF) ? 3 : 0;
	while (i < n) {
		unsigned long c = s[i];
		int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		c &= extra ? 0x3F >> extra : 0x7F;
		for (i++; extra > 0 && i < n; extra--, i++)
			c = (c << 6) | (s[i] & 0x3F);
		if (c >= 0x10000) {
			put(0xD800 | ((c - 0x10000) >> 10));
			put(0xDC00 | ((c - 0x10000) & 0x3FF));
		} else {
			put(c);
		}
	}
}

static void begin(void)
{
	reply_len = 0;
	put(0);
	reply_len = 0;
}

static int keep(int code, int *size)
{
	reply_code = code;
	*size = (int)reply_len + 1;
	return code;
}

static int fetch(wchar16 *xmlData, const int *size)
{
	size_t n = reply_len + 1 < (size_t)*size ? reply_len + 1 : (size_t)*size;
	if (xmlData && n > 0) {
		memcpy(xmlData, reply, (n - 1) * sizeof *reply);
		xmlData[n - 1] = 0;
	}
	return reply_code;
}

static int error_reply(int code, int handle, const char *message, int *size)
{
	begin();
	put_text("<Error><Handle>%d</Handle><Message>%s</Message></Error>", handle, message);
	return keep(code, size);
}

static int is_open(int handle)
{
	return handle >= 1 && handle <= last_handle && open_handles[handle];
}

/* The card in the reader: the bytes of the file named by IHIS2_CARD, or NULL. */
static unsigned char *read_card(size_t *n)
{
	const char *path = getenv("IHIS2_CARD");
	FILE *file = path ? fopen(path, "rb") : NULL;
	unsigned char *data = NULL;
	*n = 0;
	if (!file)
		return NULL;
	for (size_t got = 1; got > 0; *n += got) {
		data = realloc(data, *n + 4096);
		got = fread(data + *n, 1, 4096, file);
	}
	fclose(file);
	return data;
}

int Login(const wchar16 *servername, int port, wchar16 *xmlData, int *size)
{
	if (*size != 0)
		return fetch(xmlData, size);
	open_handles = realloc(open_handles, last_handle + 2);
	open_handles[++last_handle] = 1;
	begin();
	put_text("<Login><Handle>%d</Handle></Login>", last_handle);
	return keep(last_handle, size);
}

int Logout(int handle, wchar16 *xmlData, int *size)
{
	if (*size != 0)
		return fetch(xmlData, size);
	if (!is_open(handle))
		return error_reply(0, handle, "No open session", size);
	open_handles[handle] = 0;
	begin();
	put_text("<Logout><Handle>%d</Handle></Logout>", handle);
	return keep(1, size);
}

int GetKZZ(int handle, wchar16 *xmlData, int *size)
{
	size_t n;
	unsigned char *card;
	if (*size != 0)
		return fetch(xmlData, size);
	if (!is_open(handle))
		return error_reply(STUB_ERROR, handle, "No open session", size);
	card = read_card(&n);
	if (!card)
		return error_reply(STUB_ERROR, handle, "No card in the reader", size);
	begin();
	put_utf8(card, n);
	free(card);
	return keep(0, size);
}

static int online(const char *call, const char *part, int handle, wchar16 *xmlData, int *size)
{
	if (*size != 0)
		return fetch(xmlData, size);
	if (!is_open(handle))
		return error_reply(STUB_ERROR, handle, "No open session", size);
	begin();
	put_text("<%s><Handle>%d</Handle><%s>", call, handle, part);
	put_escaped(xmlData);
	put_text("</%s></%s>", part, call);
	return keep(0, size);
}

int GetData(int handle, wchar16 *xmlData, int *size)
{
	return online("GetData", "Request", handle, xmlData, size);
}

int SetData(int handle, wchar16 *xmlData, int *size)
{
	return online("SetData", "Data", handle, xmlData, size);
}

int VerifySystem(int verificationType, wchar16 *xmlData, int *size)
{
	size_t n;
	unsigned char *card;
	if (*size != 0)
		return fetch(xmlData, size);
	card = read_card(&n);
	begin();
	put_text("<VerificationType>%d</VerificationType><Card>%s</Card>", verificationType,
		 card ? "present" : "absent");
	free(card);
	return keep(0, size);
}

/* The card's SELECT. SelectedApplication tells a test which one ran last (1 IAS, 2 compatibility)
 * and clears it. */
int SelectIASApplication(void *card)
{
	selected_application = 1;
	return 0;
}

int SelectCompatibilityApplication(void *card)
{
	selected_application = 2;
	return 0;
}

int SelectedApplication(void)
{
	int selected = selected_application;
	selected_application = 0;
	return selected;
}

/* Packs the ASCII digits of src as BCD, two a byte, high nibble first, into count digit positions
 * of dest from position offset, left-padded with zeros. */
void WriteByteToBCD(uint8_t *dest, uint8_t offset, uint8_t count, const uint8_t *src)
{
	size_t digits = strnlen((const char *)src, count);
	for (unsigned i = 0; i < count; i++) {
		unsigned digit = i < count - digits ? 0 : (src[i - (count - digits)] - '0') & 0x0F;
		unsigned position = offset + i;
		uint8_t *byte = dest + position / 2;
		*byte = position % 2 ? (*byte & 0xF0) | digit : (*byte & 0x0F) | (digit << 4);
	}
}

void *AllocateBuffer(unsigned int size)
{
	return calloc(size ? size : 1, 1);
}

void FreeBuffer(void *buffer)
{
	free(buffer);
}

unsigned int getLPTSTRLength(const wchar16 *s)
{
	unsigned int n = 0;
	if (!s)
		return 0;
	while (s[n])
		n++;
	return n + 1;
}

unsigned int getLPTSTRSize(const wchar16 *s)
{
	return getLPTSTRLength(s) * sizeof *s;
}

/* The Windows C runtime's wcscpy_s on UTF-16 text. */
int wcscpy_s(wchar16 *dest, unsigned int destsz, const wchar16 *src)
{
	unsigned int n;
	if (!dest || destsz == 0)
		return EINVAL;
	if (!src) {
		dest[0] = 0;
		return EINVAL;
	}
	n = getLPTSTRLength(src);
	if (n > destsz) {
		dest[0] = 0;
		return ERANGE;
	}
	memcpy(dest, src, n * sizeof *src);
	return 0;
}

/* Copies and destroys of the opaque blocks: a copy takes the block's bytes from the second
 * argument to the first, a destroy clears the block. */
void CopyHCIConfig(void *to, const void *from) { memcpy(to, from, 28); }
void CopySignatureAlgorithm(void *to, const void *from) { memcpy(to, from, 156); }
void DestroySignatureAlgorithm(void *block) { memset(block, 0, 156); }
void CopyManagedValueBlock(void *to, const void *from) { memcpy(to, from, 12); }
void DestroyManagedValueBlock(void *block) { memset(block, 0, 12); }
void __ExceptionPtrCopy(void *to, const void *from) { memcpy(to, from, 8); }
void __ExceptionPtrDestroy(void *block) { memset(block, 0, 8); }
void DeleteNativeBuffer(void *buffer) { free(buffer); }

/*
 * Stand-in for the card driver I8124_eVC.dll, not the real one: it simulates the driver, one card
 * in slot SLOT and a few slaves on its bus, in memory. Its codes and numbers are its own.
 */
#include <string.h>
typedef unsigned char B; typedef unsigned short W; typedef unsigned int U;
#define F(n) U I8124_##n
#define E_SLOT 1000
#define E_INACTIVE 1001
#define E_RANGE 1002
#define E_EXISTS 1003
#define E_NODEV 1004
#define E_ABSENT 1005
#define E_NOSEARCH 1006
#define E_STOPPED 1007
#define E_LEN 1008
#define E_FULL 1009
#define E_START 1010
#define E_RESP 1011
#define SLOT 1
#define DLL_VER 0x0100
#define FW_VER 0x0210
#define RUNNING 1
#define IDLE 0
#define AREA 512
#define ROWS 256
#define ATTRS 128
#define VAL 8

typedef struct { B m, t; W in, out, epr; } Row;
typedef struct { B m, a, n; W c, i; B v[VAL]; } Attr;
static const B bus[][4] = { { 1, 1, 4, 4 }, { 2, 3, 2, 2 }, { 5, 1, 8, 8 }, { 9, 4, 1, 1 } }; /* MAC, type, in, out */
#define NBUS (int)(sizeof bus / sizeof *bus)
static Row rows[ROWS]; static int nrows;
static Attr attrs[ATTRS]; static int nattrs;
static int active, mmac, baud, searched;
static B run[64], found[64], ok[64], rlen[64], resp[64][VAL];
static B inA[AREA], outA[AREA];

static U chk(B s) { return s != SLOT ? E_SLOT : !active ? E_INACTIVE : 0; }
#define CK { U e = chk(s); if (e) return e; }
static int row(B m, B t) { for (int i = 0; i < nrows; i++) if (rows[i].m == m && rows[i].t == t) return i; return -1; }
static int onbus(B m) { for (int i = 0; i < NBUS; i++) if (bus[i][0] == m) return 1; return 0; }
/* Offsets of row r in the input and output areas: the rows before it, one after another. */
static void offs(int r, int *io, int *oo) { *io = *oo = 0; for (int i = 0; i < r; i++) { *io += rows[i].in; *oo += rows[i].out; } }
/* Each running slave copies its output bytes into its input bytes. */
static void cycle(void) {
    for (int r = 0, io = 0, oo = 0; r < nrows; io += rows[r].in, oo += rows[r].out, r++)
        if (run[rows[r].m]) memcpy(inA + io, outA + oo, rows[r].in < rows[r].out ? rows[r].in : rows[r].out);
}
static U add(B m, B t, W in, W out, W epr) {
    int io, oo;
    if (nrows == ROWS) return E_FULL;
    offs(nrows, &io, &oo);
    if (io + in > AREA || oo + out > AREA) return E_FULL;
    rows[nrows++] = (Row){ m, t, in, out, epr };
    return 0;
}
static void del(int i) { memmove(rows + i, rows + i + 1, (--nrows - i) * sizeof(Row)); }
static void stopall(void) { memset(run, 0, sizeof run); }

F(TotalI8124Module)(B *total, B *slots) { *total = 1; slots[0] = SLOT; return 0; }
F(ActiveModule)(B s) { if (s != SLOT) return E_SLOT; active = 1; return 0; }
F(CloseModule)(B s) { CK; stopall(); active = 0; return 0; }
F(GetDLLVersion)(void) { return DLL_VER; }
F(GetFirmwareVersion)(B s) { CK; return FW_VER; }
F(ResetFirmware)(B s) { CK; stopall(); return 0; }
F(GetMasterMACID)(B s) { CK; return mmac; }
F(SetMasterMACID)(B s, B m) { CK; if (m > 63) return E_RANGE; mmac = m; return 0; }
F(GetBaudRate)(B s) { CK; return baud; }
F(SetBaudRate)(B s, B b) { CK; if (b > 2) return E_RANGE; baud = b; return 0; }
F(GetMasterStatus)(B s) { CK; for (int i = 0; i < 64; i++) if (run[i]) return RUNNING; return IDLE; }
F(GetSlaveStatus)(B s, B m) { CK; return row(m, 0) < 0 ? E_NODEV : run[m] ? RUNNING : IDLE; }
F(StartDevice)(B s, B m) { CK; if (row(m, 0) < 0) return E_NODEV; if (!onbus(m)) return E_ABSENT; run[m] = 1; return 0; }
F(StopDevice)(B s, B m) { CK; if (row(m, 0) < 0) return E_NODEV; run[m] = 0; return 0; }
F(StartAllDevice)(B s) { CK; U e = 0; for (int i = 0; i < nrows; i++) if (!rows[i].t && I8124_StartDevice(s, rows[i].m)) e = E_START; return e; }
F(StopAllDevice)(B s) { CK; stopall(); return 0; }
F(AddDevice)(B s, B m, W epr) { CK; if (m > 63 || m == mmac) return E_RANGE; return row(m, 0) >= 0 ? E_EXISTS : add(m, 0, 0, 0, epr); }
F(RemoveDevice)(B s, B m) {
    CK; if (row(m, 0) < 0) return E_NODEV;
    for (int i = nrows - 1; i >= 0; i--) if (rows[i].m == m) del(i);
    run[m] = 0; return 0;
}
F(AddIOConnection)(B s, B m, B t, W in, W out, W epr) {
    CK; if (t < 1 || t > 4) return E_RANGE;
    if (row(m, 0) < 0) return E_NODEV;
    return row(m, t) >= 0 ? E_EXISTS : add(m, t, in, out, epr);
}
F(RemoveIOConnection)(B s, B m, B t) { CK; int i = t ? row(m, t) : -1; if (i < 0) return E_NODEV; del(i); return 0; }
F(ClearAllConfig)(B s) { CK; nrows = 0; stopall(); return 0; }

/* Explicit messages: 0x0E Get_Attribute_Single, 0x10 Set_Attribute_Single; n < 0: no attribute. */
static U ex(B s, B m, B svc, W c, W i, B a, int n, const B *v) {
    CK; if (m > 63 || !run[m]) return E_STOPPED;
    int k = 0;
    while (k < nattrs && !(attrs[k].m == m && attrs[k].c == c && attrs[k].i == i && attrs[k].a == a)) k++;
    ok[m] = 0; rlen[m] = 0;
    if (svc == 0x0E && n >= 0 && k < nattrs) { rlen[m] = attrs[k].n; memcpy(resp[m], attrs[k].v, attrs[k].n); ok[m] = 1; }
    if (svc == 0x10 && n >= 0 && n <= VAL && (k < nattrs || nattrs < ATTRS)) {
        if (k == nattrs) nattrs++;
        attrs[k] = (Attr){ m, a, (B)n, c, i, { 0 } };
        memcpy(attrs[k].v, v, n); ok[m] = 1;
    }
    return 0;
}
F(SendExplicitMSG_W)(B s, B m, B svc, W c, W i, W n, B *d) { return ex(s, m, svc, c, i, n ? d[0] : 0, n - 1, d + 1); }
F(SendExplicitMSG)(B s, B m, B svc, B c, B i, W n, B *d) { return I8124_SendExplicitMSG_W(s, m, svc, c, i, n, d); }
F(IsExplicitMSGRespOK)(B s, B m) { CK; return row(m, 0) < 0 ? E_NODEV : ok[m] ? 0 : E_RESP; }
F(GetExplicitMSGRespValue)(B s, B m, W *n, B *d) { CK; if (row(m, 0) < 0) return E_NODEV; *n = rlen[m]; memcpy(d, resp[m], rlen[m]); return 0; }
F(GetAttributeW)(B s, B m, W c, W i, B a) { return ex(s, m, 0x0E, c, i, a, 0, 0); }
F(GetAttribute)(B s, B m, B c, B i, B a) { return ex(s, m, 0x0E, c, i, a, 0, 0); }
F(SetAttributeW)(B s, B m, W c, W i, B a, W n, B *d) { return ex(s, m, 0x10, c, i, a, n, d); }
F(SetAttribute)(B s, B m, B c, B i, B a, W n, B *d) { return ex(s, m, 0x10, c, i, a, n, d); }
F(IsGetAttributeOK)(B s, B m) { return I8124_IsExplicitMSGRespOK(s, m); }
F(IsSetAttributeOK)(B s, B m) { return I8124_IsExplicitMSGRespOK(s, m); }
F(GetAttributeValue)(B s, B m, W *n, B *d) { return I8124_GetExplicitMSGRespValue(s, m, n, d); }

F(SearchAllDevices)(B s) { CK; for (int i = 0; i < 64; i++) found[i] = onbus(i); searched = 1; return 0; }
F(SearchSpecificDevice)(B s, W n, B *list) {
    CK; for (int i = 0; i < n; i++) if (list[i] > 63) return E_RANGE;
    memset(found, 0, sizeof found);
    for (int i = 0; i < n; i++) found[list[i]] = onbus(list[i]);
    searched = 1; return 0;
}
F(IsSearchOK)(B s) { CK; return searched ? 0 : E_NOSEARCH; }
F(GetSearchedDevices)(B s, W *total, B *m, B *t, W *in, W *out) {
    CK; if (!searched) return E_NOSEARCH;
    *total = 0;
    for (int i = 0; i < NBUS; i++) if (found[bus[i][0]]) {
        int k = (*total)++; m[k] = bus[i][0]; t[k] = bus[i][1]; in[k] = bus[i][2]; out[k] = bus[i][3];
    }
    return 0;
}
static void put(int r, int k, B *m, B *t, W *in, W *out, W *epr) {
    if (m) m[k] = rows[r].m;
    t[k] = rows[r].t; in[k] = rows[r].in; out[k] = rows[r].out; epr[k] = rows[r].epr;
}
F(GetDeviceInfoFromScanList)(B s, B m, W *n, B *t, W *in, W *out, W *epr) {
    CK; if (row(m, 0) < 0) return E_NODEV;
    *n = 0; for (int i = 0; i < nrows; i++) if (rows[i].m == m) put(i, (*n)++, 0, t, in, out, epr);
    return 0;
}
F(GetScanList)(B s, W *n, B *m, B *t, W *in, W *out, W *epr) { CK; *n = nrows; for (int i = 0; i < nrows; i++) put(i, i, m, t, in, out, epr); return 0; }
F(ImportEEPROM)(B s, W n, B *m, B *t, W *in, W *out, W *epr) {
    CK; nrows = 0; stopall();
    for (int i = 0; i < n; i++) {
        U e = t[i] ? I8124_AddIOConnection(s, m[i], t[i], in[i], out[i], epr[i]) : I8124_AddDevice(s, m[i], epr[i]);
        if (e) return e;
    }
    return 0;
}

/* I/O data of one connection: its bytes in the card's areas. */
static U io(B s, B m, B t, int *r, int *io, int *oo) { CK; if ((*r = row(m, t)) < 0) return E_NODEV; offs(*r, io, oo); return 0; }
#define IO int r, i, o; U e = io(s, m, t, &r, &i, &o); if (e) return e
F(WriteOutputData)(B s, B m, B t, W n, B *d) { IO; if (n != rows[r].out) return E_LEN; memcpy(outA + o, d, n); return 0; }
F(ReadbackOutputData)(B s, B m, B t, W *n, B *d) { IO; *n = rows[r].out; memcpy(d, outA + o, *n); return 0; }
F(ReadInputData)(B s, B m, B t, W *n, B *d) { IO; if (!run[m]) return E_STOPPED; cycle(); *n = rows[r].in; memcpy(d, inA + i, *n); return 0; }
static U area(B s, W off, W n) { CK; return off + n > AREA ? E_RANGE : 0; }
#define AR U e = area(s, off, n); if (e) return e
F(ReadInputArea)(B s, W off, W n, B *d) { AR; cycle(); memcpy(d, inA + off, n); return 0; }
F(WriteOutputArea)(B s, W off, W n, B *d) { AR; memcpy(outA + off, d, n); return 0; }
F(ReadbackOutputArea)(B s, W off, W n, B *d) { AR; memcpy(d, outA + off, n); return 0; }

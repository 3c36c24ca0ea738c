/* Stand-in for the native libraries the game imports: the sign-in SDK's "windowsProject", Windows'
   "kernel32" and "CyCrypt". Built as libwindowsProject.so, libkernel32.so and libCyCrypt.so; each export
   hands the call to the managed stand-in (stubs/Native/*.cs) that registered itself at load. */
typedef void *fn;

static fn calls[32];

void StandIn_Register(int index, fn call) { calls[index] = call; }

/* windowsProject */
int ImportDll(void) { return ((int (*)(void))calls[0])(); }
void SetCallback(fn callback) { ((void (*)(fn))calls[1])(callback); }
void SetUniSDKCallback(fn callback) { ((void (*)(fn))calls[2])(callback); }
void Init(void) { ((void (*)(void))calls[3])(); }
void SetCmdLine(const char *cmdLine) { ((void (*)(const char *))calls[4])(cmdLine); }
void RunLoop(float deltaTime) { ((void (*)(float))calls[5])(deltaTime); }
void Login(void) { ((void (*)(void))calls[6])(); }
int HasLogin(void) { return ((int (*)(void))calls[7])(); }
void Logout(void) { ((void (*)(void))calls[8])(); }
const char *GetPropStr(const char *prop, const char *defaultVal) { return ((const char *(*)(const char *, const char *))calls[9])(prop, defaultVal); }
void SetPropStr(const char *prop, const char *val) { ((void (*)(const char *, const char *))calls[10])(prop, val); }
int GetPropInt(const char *prop, int defaultVal) { return ((int (*)(const char *, int))calls[11])(prop, defaultVal); }
void SetPropInt(const char *prop, int val) { ((void (*)(const char *, int))calls[12])(prop, val); }
const char *GetAppChannel(void) { return ((const char *(*)(void))calls[13])(); }
const char *GetChannel(void) { return ((const char *(*)(void))calls[14])(); }
const char *GetUdid(void) { return ((const char *(*)(void))calls[15])(); }
const char *GetSDKVersion(const char *channel) { return ((const char *(*)(const char *))calls[16])(channel); }
const char *GetPayChannelByPid(const char *pid) { return ((const char *(*)(const char *))calls[17])(pid); }
const char *GetPlatform(void) { return ((const char *(*)(void))calls[18])(); }
void NtCheckOrder(const char *pid) { ((void (*)(const char *))calls[19])(pid); }
int DRPFWin(const char *strJson) { return ((int (*)(const char *))calls[20])(strJson); }
void NtGameLoginSuccess(void) { ((void (*)(void))calls[21])(); }

/* kernel32 */
void GlobalMemoryStatus(void *meminfo) { ((void (*)(void *))calls[22])(meminfo); }

/* CyCrypt */
const char *EncodePost(const char *input, const char *opt) { return ((const char *(*)(const char *, const char *))calls[23])(input, opt); }
const char *DecodePost(const char *input, const char *opt) { return ((const char *(*)(const char *, const char *))calls[24])(input, opt); }
void DestoryEncodeText(void) { ((void (*)(void))calls[25])(); }
void DestoryDecodeText(void) { ((void (*)(void))calls[26])(); }

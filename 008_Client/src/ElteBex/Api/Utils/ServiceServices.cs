/*
 * Flag and value enums for Windows service control: access masks for services and for the service
 * manager, service states, error levels, control codes and start types.
 */
using System;

namespace ElteBex.Api.Utils
{
/// <summary>
/// Bits combine with bitwise OR; AllAccess works out to 0xF0000 | 0x1FF = 0xF01FF, which also
/// covers Delete since 0x10000 lies inside 0xF0000.
/// </summary>
[Flags]
public enum ServiceAccessRights
{
	QueryConfig = 0x00000001,
	ChangeConfig = 0x00000002,
	QueryStatus = 0x00000004,
	EnumerateDependants = 0x00000008,
	Start = 0x00000010,
	Stop = 0x00000020,
	PauseContinue = 0x00000040,
	Interrogate = 0x00000080,
	UserDefinedControl = 0x00000100,

	Delete = 0x00010000,
	StandardRightsRequired = 0x000F0000,

	AllAccess = StandardRightsRequired | QueryConfig
		| ChangeConfig | QueryStatus | EnumerateDependants
		| Start | Stop | PauseContinue | Interrogate | UserDefinedControl
}

[Flags]
public enum ScmAccessRights
{
	Connect = 0x0001,
	CreateService = 0x0002,
	EnumerateService = 0x0004,
	Lock = 0x0008,
	QueryLockStatus = 0x0010,
	ModifyBootConfig = 0x0020,

	StandardRightsRequired = 0xF0000,
	/// <summary>
	/// Combines the standard mask with all six manager rights: 0xF0000 | 0x3F = 0xF003F.
	/// </summary>
	AllAccess = StandardRightsRequired | Connect
		| CreateService | EnumerateService | Lock
		| QueryLockStatus | ModifyBootConfig
}

/// <remarks>http://msdn.microsoft.com/en-us/library/ms685996.aspx</remarks>
// ReSharper disable EnumUnderlyingTypeIsInt
public enum ServiceState : int
{	// ReSharper restore EnumUnderlyingTypeIsInt
	/// <summary>
	/// Because NotFound is 0, an unassigned ServiceState field defaults to NotFound, not Unknown.
	/// </summary>
	Unknown = -1, // The state cannot be (has not been) retrieved.
	NotFound = 0, // The service is not known on the host server.
	Stopped = 1,
	StartPending = 2,
	StopPending = 3,
	Running = 4,
	ContinuePending = 5,
	PausePending = 6,
	Paused = 7
}

/// <remarks>http://msdn.microsoft.com/en-us/library/ms682108.aspx</remarks>
public enum ServiceError {
	/// <summary>
	/// No explicit values, so these run from 0 to 3 in declared order.
	/// </summary>
	Ignore,
	Normal,
	Severe,
	Critical
}

public enum ServiceControl : int
{
	Stop = 0x00000001,
	Pause = 0x00000002,
	Continue = 0x00000003,
	Interrogate = 0x00000004,
	Shutdown = 0x00000005,
	ParamChange = 0x00000006,
	NetBindAdd = 0x00000007,
	NetBindRemove = 0x00000008,
	NetBindEnable = 0x00000009,
	NetBindDisable = 0x0000000A
}

/// <summary>
/// https://msdn.microsoft.com/en-us/library/windows/desktop/ms682450(v=vs.85).aspx
/// </summary>
public enum ServiceBootFlag
{
	Start = 0x00000000,
	SystemStart = 0x00000001,
	AutoStart = 0x00000002,
	DemandStart = 0x00000003,
	Disabled = 0x00000004
}
}

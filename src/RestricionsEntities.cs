using System;

// What a restricted screen keeps entities from doing; its bits follow GameCamera.Restrictions in
// the mask that GameCamera.GetRestrictions returns.
[Flags]
public enum RestricionsEntities
{
	None = 0,
	OpenWindow = 16
}

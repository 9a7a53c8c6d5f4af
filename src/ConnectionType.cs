/// <summary>
/// Two-valued enum distinguishing a plain connection from a node-modifying one.
/// </summary>
public enum ConnectionType { Connection, ModifyNode }

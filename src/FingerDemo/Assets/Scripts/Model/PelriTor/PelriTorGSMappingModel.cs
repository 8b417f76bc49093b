/*
 * Serializable row with a name, doc and sheet ids, URL and server-only flag.
 */
using System;
 
[Serializable]
public class PelriTorGSMappingModel : BaseModel<PelriTorGSMappingModel>
{
    public String Name;
    public String DocId;
    public String SheetId;
    public String Url;
    public bool ServerOnly;
}

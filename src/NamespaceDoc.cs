namespace Shell.NET.Cut
{
    ///<exclude/>
    class NamespaceDoc {
    }
}

// Stand-in for the studio framework's VoApplication (framework not available here). The game only imports it with
// `using static VoApplication;` and reads none of its members, so it is empty. Global namespace.
public static class VoApplication
{
}

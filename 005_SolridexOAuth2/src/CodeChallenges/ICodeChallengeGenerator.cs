namespace Solridex.OAuth2.CodeChallenges
{
	/// <summary>
	/// Derives the PKCE code_challenge from a code_verifier by one code_challenge_method.
	/// </summary>
	public interface ICodeChallengeGenerator
	{
		string CodeChallengeMethod { get; }

		string GenerateCodeChallenge(string codeVerifier);
	}
}

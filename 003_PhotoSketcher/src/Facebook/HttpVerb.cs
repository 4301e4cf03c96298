/*
 * Lists the HTTP methods GET, POST and DELETE as enum values.
 */
namespace Facebook {
	internal enum HttpVerb {
		GET,
		POST,
		DELETE
	}
}

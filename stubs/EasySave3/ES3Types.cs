// Stand-in for the Easy Save 3 asset's type namespace (ES3Types): src/ imports it but calls none of it.
namespace ES3Types { }

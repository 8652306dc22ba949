// Stand-in for the cakeslice Outline Effect asset (its Outline component is in src/cakeslice): namespaces the game imports.
namespace cakeslice { }

-- The T-SQL built-ins the pages' SQL calls, for PostgreSQL.
create function isnull(anycompatible, anycompatible) returns anycompatible language sql immutable as 'select coalesce($1, $2)';
create function getdate() returns timestamp language sql as 'select localtimestamp(3)';
create operator + (leftarg = text, rightarg = text, function = textcat);

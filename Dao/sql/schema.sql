-- Tabelas lidas pelas consultas de DaoControle.
CREATE SCHEMA sistema;
CREATE SCHEMA controle;

CREATE TABLE sistema.cliente
(
    id serial PRIMARY KEY,
    nome varchar(100) NOT NULL,
    nserie varchar(50) NOT NULL
);

CREATE TABLE sistema.tiposgdb
(
    id serial PRIMARY KEY,
    descricao varchar(50) NOT NULL,
    sigla varchar(10) NOT NULL
);

CREATE TABLE sistema.conexoes
(
    id_cliente integer NOT NULL REFERENCES sistema.cliente (id),
    id_tiposgdb integer NOT NULL REFERENCES sistema.tiposgdb (id),
    servidor varchar(100),
    porta varchar(10),
    usuario varchar(100),
    senha varchar(200),
    databasename varchar(100)
);

CREATE TABLE controle.acesso
(
    acesstoken varchar(60) NOT NULL,
    ativo boolean NOT NULL DEFAULT true
);
